/*
 * Serializable description of one in-game menu, whose Set shows or hides it together with the
 * cursor, blur, HUD and game pause.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class InGameMenu {
	public InGameMenuType MenuType;
	public GameObject MenuObject;
	public Button[] Buttons;
	public Button TimeTrialDisabledButton;
	public Text Title;
	public Text Description;

	public void Set (bool visible, LocalizationKey description = null, string descriptionAppend = "") {
		MenuObject.SetActive (visible);

		CursorManager.Instance.ShowCursor (visible);

		if (visible) {
			int buttonsIndex = 0;

			// In a time trial the disabled button cannot take focus, so if it is the first button,
			// focus goes to the second.
			if (MissionManager.Instance.IsTimeTrial () && TimeTrialDisabledButton != null) {
				TimeTrialDisabledButton.interactable = false;
				if (TimeTrialDisabledButton == Buttons[0]) {
										buttonsIndex++;
				}
			}

			Buttons[buttonsIndex].Select ();
			Buttons[buttonsIndex].OnSelect (null);

			if (Description != null && description != null)
				Description.text = description.GetLocalizedAppend (descriptionAppend);

		} else
			UnityEngine.Input.ResetInputAxes ();

		Utils.Instance.SetBlur(visible);
		// Every menu passes the same class name as its key, so all menus share one HUD and pause
		// entry.
		PauseManager.Instance.SetHUDHidden (visible, GetType ().Name);
		PauseManager.Instance.SetGamePaused (visible, GetType ().Name);
	}

	public bool IsVisible () {
		return MenuObject.activeSelf;
	}
}
