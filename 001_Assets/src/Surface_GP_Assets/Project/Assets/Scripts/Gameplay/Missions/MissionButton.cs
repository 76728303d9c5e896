/*
 * Mission list button that shows a localized name and a state icon, greys out and disables locked
 * missions, and marks the selection with bold text and a highlight image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MissionButton : MonoBehaviour {
    public Button MyButton;

    public Text Label;

    public Image Icon;

    public Image SelectedIcon;

    public Sprite LockedIcon;

    public Sprite CompleteIcon;

    public Sprite NewIcon;

    private MissionButtonState MyState;

    public void Awake() {
        // The highlight starts hidden until Select(true).
        SelectedIcon.enabled = false;
    }

    public void Set(LocalizationKey missionName, MissionButtonState state, UnityEngine.Events.UnityAction onClickAction, Transform parentTransform) {
        Label.text = missionName.GetLocalized();
        // AddListener accumulates, so calling Set twice would run the action twice per click.
        MyButton.onClick.AddListener(onClickAction);
        MyButton.interactable = !state.Equals(MissionButtonState.Locked);
        Icon.sprite = state == MissionButtonState.Locked ? LockedIcon : state == MissionButtonState.Complete ? CompleteIcon : NewIcon;
        // Passing false keeps the button's local layout instead of preserving its world position.
        transform.SetParent(parentTransform, false);
        if (state == MissionButtonState.Locked) {
            Label.text = new LocalizationKey("MISSION_HUD_LOCKED").GetLocalized();
            Color color = Icon.color;
            // The label takes the icon's colour too, so both fade to quarter opacity.
            color.a = 0.25f;
            Icon.color = color;
            Label.color = color;
        }
    }

    public void Select(bool on) {
        Label.fontStyle = on ? FontStyle.Bold : FontStyle.Normal;
        SelectedIcon.enabled = on;
    }
}
