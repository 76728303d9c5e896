/*
 * Shows a yes/no dialog and runs the caller's callback for the chosen answer. ShowPrompt stores
 * both actions and opens the dialog. Yes, No or the Cancel input hide the dialog and then invoke
 * the matching action, so both actions must be non-null.
 */
using System;
using UnityEngine;
using UI = UnityEngine.UI;

public class PromptManager : Singleton<PromptManager> {

	public UI.Text Title, Description;
	public UI.Button YesButton, NoButton;

	private Action YesAction, NoAction;

	public override void Awake() {
		base.Awake();
		this.YesButton.GetComponentInChildren<UI.Text>().text = new LocalizationKey("MENU_BUTTON_YES").GetLocalized();
		this.NoButton.GetComponentInChildren<UI.Text>().text = new LocalizationKey("MENU_BUTTON_NO").GetLocalized();
		Singleton<CursorManager>.Instance.ShowCursor(true);
		MenuCameraManager.SetMenuActive(this.gameObject, false);
	}

	private void Update() {
		if(InputManager.GetButtonDown("Cancel")) {
			this.No();
		}
	}

	private void OnEnable() {
		this.YesButton.Select();
		this.YesButton.OnSelect(null);
	}

	public void ShowPrompt(LocalizationKey title, LocalizationKey description, Action yesAction, Action noAction) {
		this.Title.text = title.GetLocalized();
		this.Description.text = description.GetLocalized();
		this.YesAction = yesAction;
		this.NoAction = noAction;
		MenuCameraManager.SetMenuActive(this.gameObject, true);
		// Focus starts on No. This runs after activation, so it overrides the Yes selection that
		// OnEnable makes if activation enables the object.
		this.NoButton.Select();
		this.NoButton.OnSelect(null);
	}

	public void Yes() {
		// Hiding before invoking lets the action open another prompt without that prompt being
		// closed again.
		MenuCameraManager.SetMenuActive(this.gameObject, false);
		this.YesAction.Invoke();
	}

	public void No() {
		MenuCameraManager.SetMenuActive(this.gameObject, false);
		this.NoAction.Invoke();
	}

	public void OnHover(UnityEngine.EventSystems.BaseEventData ev) {
		UnityEngine.EventSystems.PointerEventData ped = (UnityEngine.EventSystems.PointerEventData)ev;
		UI.Button btn = ped.pointerCurrentRaycast.gameObject.GetComponent<UI.Button>();
		if(btn == null) {
			btn = ped.hovered[ped.hovered.Count - 1].transform.parent.gameObject.GetComponent<UI.Button>();
		}
		btn.Select();
		btn.OnSelect(ev);
	}
}
