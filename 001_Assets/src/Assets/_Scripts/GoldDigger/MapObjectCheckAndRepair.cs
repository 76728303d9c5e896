/*
 * Sets a map icon's sprite from the repair state of its tracked object. The CheckAndRepair
 * components under that object, inactive ones included, are found once and cached. Any Destroyed
 * one gives the destroyed sprite; otherwise the normal sprite is shown at native size. With none
 * found, the sprite stays.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MapObject))]
public class MapObjectCheckAndRepair : MonoBehaviour
{
    public Image image;
    public Sprite normalImage;
    public Sprite destroyedImage;
    public CheckAndRepair[] checkAndRepair;

    public void AssignImage()
    {
        if (checkAndRepair == null || checkAndRepair.Length == 0)
        {
            checkAndRepair = GetComponent<MapObject>().objectTransform
                .GetComponentsInChildren<CheckAndRepair>(true);
        }
        if (checkAndRepair != null && checkAndRepair.Length > 0)
        {
            foreach (CheckAndRepair checker in checkAndRepair)
            {
                if (checker.MyState == CheckAndRepair.State.Destroyed)
                {
                    image.sprite = destroyedImage;
                    return;
                }
            }
            image.sprite = normalImage;
            image.SetNativeSize();
        }
    }
}
