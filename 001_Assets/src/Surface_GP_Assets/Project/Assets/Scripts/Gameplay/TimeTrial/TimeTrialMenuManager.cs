/*
 * Time trial menu: each panel shows a localized title, the saved best time and the medal limits,
 * dimming medals the best time has not beaten. Play loads the chosen mission, while Back and the
 * Cancel button return to the main menu.
 */
using SaveSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Trophies and Limits need at least as many entries as that mission's medals.
/// </summary>
[System.Serializable]
public class TimeTrialMissionMenu {
  public Text Title;
  public Text RecordLabel;
  public Text Record;
  public Image[] Trophies;
  public Text[] Limits;
  public Button PlayButton;
}

public class TimeTrialMenuManager : Singleton<TimeTrialMenuManager> {
  /// <summary>
  /// Index i must match TimeTrialData.Records[i] and the save key "TIME_TRIAL_" + i.
  /// </summary>
  public TimeTrialMissionMenu[] Missions;
  public Button BackButton;

  public override void Awake() {
    base.Awake();
    for (var i = 0; i < Missions.Length; i++) {
      // Title and label texts hold localization keys in the scene and are replaced by their
      // localized strings.
      Missions[i].Title.text = new LocalizationKey(Missions[i].Title.text).GetLocalized();
      Missions[i].RecordLabel.text = new LocalizationKey(Missions[i].RecordLabel.text).GetLocalized();
      // A mission with no saved time passes an empty string to TimeTrialLimit.
      var s = (!SaveManager.GetGameData().HasKey("TIME_TRIAL_" + i)) ? string.Empty : SaveManager.GetGameData().GetString("TIME_TRIAL_" + i);
      var timeTrialLimit = new TimeTrialLimit(s);
      Missions[i].Record.text = timeTrialLimit.GetLimit();
      for (var j = 0; j < TimeTrialData.Records[i].Medal.Count; j++) {
        Missions[i].Limits[j].text = TimeTrialData.Records[i].Medal[j].GetLimit();
        // A medal stays at full opacity only when the best time is below its limit.
        if (!timeTrialLimit.IsBelow(TimeTrialData.Records[i].Medal[j])) {
          Missions[i].Limits[j].color = MultAlpha(Missions[i].Limits[j].color);
          Missions[i].Trophies[j].color = MultAlpha(Missions[i].Trophies[j].color);
        }
      }

      Missions[i].PlayButton.GetComponentInChildren<Text>().text = new LocalizationKey("MENU_BUTTON_PLAY").GetLocalized();
    }

    BackButton.GetComponentInChildren<Text>().text = new LocalizationKey("MENU_BUTTON_BACK").GetLocalized();
    MenuCameraManager.SetMenuActive(gameObject, false);
  }

  /// <summary>
  /// Scales only alpha: 1.0 becomes 0.25 with the default value.
  /// </summary>
  private Color MultAlpha(Color color, float value = 0.25f) {
    return new Color(color.r, color.g, color.b, color.a * value);
  }

  private void OnEnable() {
    Singleton<CursorManager>.Instance.ShowCursor(true);
    BackButton.Select();
    BackButton.OnSelect(null);
  }

  public void Play(int missionNumber) {
    Singleton<MissionLoadingManager>.Instance.LoadMission(TimeTrialData.Records[missionNumber].Mission, true);
  }

  public void Back() {
    MenuCameraManager.GoToMenu(Singleton<MainMenuManager>.Instance.gameObject);
  }

  private void Update() {
    if (InputManager.GetButtonDown("Cancel")) {
      Back();
    }
  }

  public void OnHover(BaseEventData ev) {
    var data = (PointerEventData) ev;
    Button button = data.pointerCurrentRaycast.gameObject.GetComponent<Button>();
    if (button == null) {
      // When the raycast hits a child without a Button, such as the label, the parent of the last
      // hovered object is tried.
      button = data.hovered[data.hovered.Count - 1].transform.parent.gameObject.GetComponent<Button>();
    }

    button.Select();
    button.OnSelect(ev);
  }
}
