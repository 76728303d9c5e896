/*
 * Holds all in-game menus and routes button callbacks to them by menu type. Awake localizes every
 * title and button label and then hides everything. Each action hides the menus before or after
 * handing off to the loading, checkpoint or options managers, which also releases the pause, blur
 * and HUD hiding that a visible menu applied.
 */
using System.Linq;
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InGameMenuManager : Singleton<InGameMenuManager> {

	public InGameMenu[] Menus;

	public override void Awake () {
		base.Awake ();

		foreach (InGameMenu Menu in Menus) {
			// Titles and button texts in the scene are used as localization keys and replaced in
			// place, so this can only run once.
			Menu.Title.text = new LocalizationKey (Menu.Title.text).GetLocalizedUpper ();
			foreach (Button button in Menu.Buttons)
				button.GetComponentInChildren<Text> ().text = new LocalizationKey (button.GetComponentInChildren<Text> ().text).GetLocalized ();
		}

		HideAll ();
	}

	public void Set (InGameMenuType menuType, bool visible, LocalizationKey description = null, string descriptionAppend = "") {
		// Each menu type must appear exactly once in Menus: SingleOrDefault throws on duplicates
		// and yields null when the type is missing.
		Menus.SingleOrDefault (p => p.MenuType == menuType).Set (visible, description, descriptionAppend);
	}

	public bool IsVisible (InGameMenuType menuType) {
		return Menus.SingleOrDefault (p => p.MenuType == menuType).IsVisible();
	}

	private void HideAll () {
		foreach (InGameMenu menu in Menus)
			menu.Set (false);
	}

	public void Continue () {
		// The flag is set before the load starts, so it is already true when the main menu is
		// loaded.
		MissionLoadingManager.Instance.AfterMissionComplete = true;
		MissionLoadingManager.Instance.LoadMainMenu ();
		HideAll ();
	}

	public void Resume () {
		HideAll ();
	}

	public void ShowLastMessage () {
		HideAll ();
	}

	public void SaveGame () {
		CheckPointManagerBase.Instance.QuickSave ();
		HideAll ();
	}

	public void LoadGame () {
		((CheckpointManager)CheckPointManagerBase.Instance).RequestLoad ();
		HideAll ();
	}

	public void RestartCheckpoint () {
		((CheckpointManager)CheckPointManagerBase.Instance).RequestLoad ();
		HideAll ();
	}

	public void RestartLevel () {
		HideAll ();
		// Hides first so the menu's pause is lifted before the same mission is reloaded through
		// the loading manager.
		MissionLoadingManager.Instance.LoadMission (MissionManager.Instance.GetCurrentMissionNumber ());
	}

	public void NextMission () {
		HideAll ();
		// Advances by one enum value from the current mission.
		MissionLoadingManager.Instance.LoadMission (MissionManager.Instance.GetCurrentMissionNumber () + 1);
	}

	public void Options () {
		HideAll ();
		OptionsMenuManager.Instance.Set (true);
	}

	public void MainMenu () {
		HideAll ();
		MissionLoadingManager.Instance.LoadMainMenu ();
	}

	public void ExitGame () {
		Application.Quit ();
	}

	public void OnHover (BaseEventData ev) {
		PointerEventData pev = (PointerEventData)ev;
		Button foundButton = pev.pointerCurrentRaycast.gameObject.GetComponent<Button> ();

		if (foundButton == null)
			foundButton = pev.hovered[pev.hovered.Count - 1].transform.parent.gameObject.GetComponent<Button> ();

		foundButton.Select ();
		foundButton.OnSelect (ev);
	}
}
