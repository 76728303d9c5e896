/*
 * On start, logs the names of the actions in Rewired map category 1 and the key codes in player
 * 0's first keyboard map of that category; it returns early when the map category or its matching
 * action category is missing.
 */
using UnityEngine;
using SaveSystem;
using UnityEngine.UI;
using Rewired;
using Rewired.Utils.Classes.Data;

namespace GoldDigger
{
  public class MainMenuControlEntry : MonoBehaviour
  {
    bool _checkEntry = false;
    ControllerMap selectedMap;

    public void Start()
    {
      
      InputMapCategory category = ReInput.mapping.GetMapCategory(1);
      if (category == null)
        return;
      InputCategory actionCategory = ReInput.mapping.GetActionCategory(category.name);
      if (actionCategory == null) return;
      ControllerMap map = ReInput.players.Players[0].controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, 1);
      foreach (var action in ReInput.mapping.ActionsInCategory(actionCategory.id))
      {
        Debug.Log(action.name);
      }
      foreach (var element in map.AllMaps)
      {
        Debug.Log("    " + element.keyCode.ToString());
      }
    }
  }
}
