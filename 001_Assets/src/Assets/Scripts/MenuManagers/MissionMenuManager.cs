/*
 * Builds and drives the mission-selection menu. Each time the menu is enabled,
 * RefreshMissionButtons rebuilds one button per entry in MissionData.Missions and marks each one
 * locked, done or unlocked from MissionManager's completion state. It then links gamepad
 * navigation between the playable buttons and Back, and preselects the newest unlocked mission.
 * Selecting a button calls SetMissionDetails, which fills the detail panel and records
 * SelectedMissionNumber for Play to pass to MissionLoadingManager. A mission's number is always
 * one more than its button's index in MissionButtons, and both directions of that mapping are
 * relied on.
 */
using GoldDigger;
using SaveSystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UI = UnityEngine.UI;

public class MissionMenuManager : Singleton<MissionMenuManager> {

	public GameObject MissionsPanel;
	public GameObject MissionButtonPrefab;
	public UnityEngine.UI.Image MissionImage;
	public UI.Text MissionSelect;
	public UI.Text MissionDetails;
	public UI.Text MissionDescriptionLocationTitle, MissionDescriptionLocation;
	public UI.Text MissionDescriptionObjectiveTitle, MissionDescriptionObjective;
	public UI.Button BackButton, PlayButton;

	private MissionNumber SelectedMissionNumber = MissionNumber.Undefined;
	/// <summary>
	/// Latches after the first Play, so repeated clicks start only one mission load; nothing in
	/// this class resets it.
	/// </summary>
	private bool PlayPressed = false;

	/// <summary>
	/// Kept in mission order, so index n holds the button for mission number n + 1.
	/// </summary>
	private List<MissionButton> MissionButtons = new List<MissionButton>();

    public override void Awake()
    {
        base.Awake();
        MissionSelect.text = new LocalizationKey("MENU_MISSION_SELECT").GetLocalized();
        MissionDetails.text = new LocalizationKey("MENU_MISSION_DETAILS").GetLocalized();
        BackButton.GetComponentInChildren<UI.Text>().text = new LocalizationKey("MENU_BUTTON_BACK").GetLocalized();
        PlayButton.GetComponentInChildren<UI.Text>().text = new LocalizationKey("MENU_BUTTON_PLAY").GetLocalized();
        MenuCameraManager.SetMenuActive(gameObject, false);
    }

	private void OnEnable() {
		Singleton<CursorManager>.Instance.ShowCursor(true);
		RefreshMissionButtons();
    }

	public void RefreshMissionButtons() {
		// destroy previous buttons
		for(int i = MissionsPanel.transform.childCount - 1; i >= 1; i--) {
			Destroy(MissionsPanel.transform.GetChild(i).gameObject);
		}
		// The loop above stops at child index 1, so the panel's first child survives every
		// rebuild. Destroy only takes effect at the end of the frame, so the list is cleared here
		// to keep stale buttons out of index lookups.
		MissionButtons.Clear();

		// reset selection
		SelectedMissionNumber = MissionNumber.Undefined;

		// create missions buttons
		List<MissionButton> playableMissions = new List<MissionButton>();
		MissionButton lastUnlockedMission = null;
		MissionNumber lastUnlockedMissionNumber = MissionNumber.Undefined;
		for(int i = 0; i < MissionData.Missions.Count; i++) {
			MissionNumber myMissionNumber = (MissionNumber)(i + 1);
			bool isLocked = !IsMissionUnlocked(myMissionNumber);
			bool isDone = MissionManager.IsMissionComplete(myMissionNumber);
			MissionButtonState state = isLocked ? MissionButtonState.Locked : isDone ? MissionButtonState.Done : MissionButtonState.Unlocked;
			MissionButton newMission = Instantiate(MissionButtonPrefab).GetComponent<MissionButton>();
			// The lambda captures myMissionNumber, which is declared inside the loop, so each
			// button reports its own number rather than the last one.
			newMission.Set(GetMissionName(myMissionNumber), state, () => {
				SetMissionDetails(myMissionNumber);
			}, MissionsPanel.transform);
			// Adds a PointerEnter entry to the prefab's EventTrigger, so mouse hover moves the UI
			// selection through OnHover and keeps mouse and gamepad focus in step.
			UnityEngine.EventSystems.EventTrigger eventTrigger = newMission.GetComponent<UnityEngine.EventSystems.EventTrigger>();
			UnityEngine.EventSystems.EventTrigger.Entry newEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
			newEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerEnter;
			((UnityEngine.Events.UnityEvent<UnityEngine.EventSystems.BaseEventData>)newEntry.callback).AddListener(
				(UnityEngine.EventSystems.BaseEventData eventData) => { this.OnHover(eventData); });
			eventTrigger.triggers.Add(newEntry);
			MissionButtons.Add(newMission);
			// navigation
			if(!isLocked) {
				// Locked buttons stay out of the navigation chain, so up and down skip them.
				playableMissions.Add(newMission);
			}
			// find latest unlocked mission
			bool isLast = i == MissionData.Missions.Count - 1;
			bool isLastAndDone = isDone && isLast;
			// Picks the button to preselect: the last mission that is unlocked but not done, or
			// the final mission if it is done. With three missions where 1 is done, 2 is unlocked
			// and 3 is locked, only mission 2 passes, so it is chosen. If all three are done, only
			// mission 3 passes, through isLastAndDone.
			bool shouldReplace = !isLocked && (!isDone || isLastAndDone);
			if(shouldReplace) {
				lastUnlockedMission = newMission;
				lastUnlockedMissionNumber = myMissionNumber;
			}
		}

		// navigation
		for(int i = 0; i < playableMissions.Count; i++) {
			// Navigation is a struct, so it is copied, edited and assigned back; editing the copy
			// alone would not change the button.
			UI.Navigation newNavigation = playableMissions[i].MyButton.navigation;
			if(i > 0) {
				newNavigation.selectOnUp = playableMissions[i - 1].MyButton;
			}
			if(i < playableMissions.Count - 1) {
				newNavigation.selectOnDown = playableMissions[i + 1].MyButton;
			}
			newNavigation.selectOnRight = BackButton;
			playableMissions[i].MyButton.navigation = newNavigation;
		}
		UI.Navigation backNavigation = BackButton.navigation;
		backNavigation.selectOnLeft = playableMissions.Last().MyButton;
		BackButton.navigation = backNavigation;

		// select latest unlocked mission
		if(lastUnlockedMission != null) {
			// Select moves EventSystem focus and OnSelect(null) applies the selected look at once;
			// SetMissionDetails then fills the panel without waiting for a click.
			lastUnlockedMission.MyButton.Select();
			lastUnlockedMission.MyButton.OnSelect(null);
			SetMissionDetails(lastUnlockedMissionNumber);
		}
	}

	private LocalizationKey GetMissionName(MissionNumber missionNumber) {
		// The key uses the two characters starting at index 1 of the enum member's name, so
		// renaming MissionNumber members changes the keys looked up.
		return (LocalizationKey)("MISSION_NAME_" + missionNumber.ToString().Substring(1, 2));
	}

	private LocalizationKey GetMissionObjective(MissionNumber missionNumber) {
		return (LocalizationKey)("MISSION_SUMMARY_" + missionNumber.ToString().Substring(1, 2));
	}

	private LocalizationKey GetMissionLocationName(MissionNumber missionNumber) {
		return (LocalizationKey)("LOCATION_" + MissionData.Missions[missionNumber].ToString().Substring(4).ToUpper());
	}

	public bool IsMissionUnlocked(MissionNumber missionNumber) {
		if(missionNumber == MissionNumber.Undefined)
			return false;
		// The mission right after Undefined has no predecessor and is always unlocked. Any other
		// mission is unlocked once it or the mission before it is complete.
		if(missionNumber - 1 == MissionNumber.Undefined) return true;
		return MissionManager.IsMissionComplete(missionNumber) || MissionManager.IsMissionComplete(missionNumber - 1);
	}

	public void SetMissionDetails(MissionNumber missionNumber) {
		MissionImage.sprite = Singleton<MissionLoadingManager>.Instance.GetScreenFor(missionNumber);
		MissionDescriptionLocationTitle.text = new LocalizationKey("MISSION_HUD_LOCATION").GetLocalized() + ":";
		MissionDescriptionLocation.text = GetMissionLocationName(missionNumber).GetLocalized();
		MissionDescriptionObjectiveTitle.text = new LocalizationKey("MISSION_HUD_OBJECTIVE").GetLocalized() + ":";
		MissionDescriptionObjective.text = GetMissionObjective(missionNumber).GetLocalized();
		// The previous button is unhighlighted first, so at most one button shows as selected.
		if(SelectedMissionNumber != MissionNumber.Undefined) {
			MissionButtons[(int)SelectedMissionNumber - 1].Select(false);
		}
		SelectedMissionNumber = missionNumber;
		MissionButtons[(int)missionNumber - 1].Select(true);
	}

	public void Play() {
		if(!PlayPressed) {
			Singleton<MissionLoadingManager>.Instance.LoadMission(SelectedMissionNumber, false);
			PlayPressed = true;
		}
	}

	public void Back() {
		MenuCameraManager.GoToMenu(Singleton<MainMenuManager>.Instance.gameObject);
	}

	private void Update() {
		if(InputManager.GetButtonDown("Cancel")) {
			Back();
		}
		if(CheatManager.CheatsEnabled) {
			if(Input.GetKeyDown(KeyCode.F11)) {
				MissionManager.UnlockNextMission();
				RefreshMissionButtons();
				Singleton<MainMenuManager>.Instance.EnableContinueButton();
			}
			if(Input.GetKeyDown(KeyCode.F12)) {
				MissionManager.UnlockAllMissions();
				RefreshMissionButtons();
				Singleton<MainMenuManager>.Instance.EnableContinueButton();
			}
		}
	}

	public void OnHover(UnityEngine.EventSystems.BaseEventData ev) {
		UnityEngine.EventSystems.PointerEventData ped = (UnityEngine.EventSystems.PointerEventData)ev;
		// The raycast may hit a child with no Button, such as a label. The fallback then uses the
		// Button on the parent of the last hovered object.
		UI.Button btn = ped.pointerCurrentRaycast.gameObject.GetComponent<UI.Button>();
		if(btn == null) {
			btn = ped.hovered[ped.hovered.Count - 1].transform.parent.gameObject.GetComponent<UI.Button>();
		}
		btn.Select();
		btn.OnSelect(ev);
	}
}
