/*
 * Runs the options menu for quality, master and radio volume, and axis inversion. Moving a slider
 * applies the setting at once through ApplyOptions as a preview. Apply writes the values to the
 * settings save, while Cancel reloads the saved values and reapplies them to undo the preview. Set
 * shows or hides the menu. When MainMenuManager has no instance, Set also blurs the screen, hides
 * the HUD and pauses the game. Update handles keyboard and gamepad input for whichever row's
 * button is selected.
 */
using SaveSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using UI = UnityEngine.UI;

public class OptionsMenuManager : Singleton<OptionsMenuManager> {

	public UI.Text Options;

	public UI.Text QualityText;
	public UI.Text QualityValueText;
	public UI.Slider QualitySlider;
	public UI.Button QualityButton;

	public UI.Text MasterVolumeText;
	public UI.Text MasterValueText;
	public UI.Slider MasterVolumeSlider;
	public UI.Button MasterVolumeButton;
	public UI.Text RadioVolumeText, RadioValueText;
	public UI.Slider RadioVolumeSlider;
	public UI.Button RadioVolumeButton;

	public UI.Text InvertXText;
	public UI.Toggle InvertXToggle;
	public UI.Button InvertXButton;
	public UI.Text InvertYText;
	public UI.Toggle InvertYToggle;
	public UI.Button InvertYButton;

	public UI.Button CancelButton;
	public UI.Button ApplyButton;

	// Constants
	private const float SliderSpeed = 0.5f;

	// Members
	private List<string> QualityLabels;

	public override void Awake() {
		base.Awake();
		Options.text = new LocalizationKey("MENU_OPTIONS").GetLocalized();
		QualityText.text = new LocalizationKey("OPTIONS_QUALITY").GetLocalized();
		MasterVolumeText.text = new LocalizationKey("OPTIONS_VOLUME_MASTER").GetLocalized();
		RadioVolumeText.text = new LocalizationKey("OPTIONS_VOLUME_RADIO").GetLocalized();
		InvertXText.text = new LocalizationKey("OPTIONS_INVERT_X").GetLocalized();
		InvertYText.text = new LocalizationKey("OPTIONS_INVERT_Y").GetLocalized();
		CancelButton.GetComponentInChildren<UI.Text>().text = new LocalizationKey("MENU_BUTTON_CANCEL").GetLocalized();
		ApplyButton.GetComponentInChildren<UI.Text>().text = new LocalizationKey("MENU_BUTTON_APPLY").GetLocalized();
		// Display names indexed by the quality slider value, in order from low to maxi; the four
		// entries match the modulo 4 in Update.
		QualityLabels = new List<string>();
		QualityLabels.Add(new LocalizationKey("OPTIONS_QUALITY_LOW").GetLocalized());
		QualityLabels.Add(new LocalizationKey("OPTIONS_QUALITY_MEDIUM").GetLocalized());
		QualityLabels.Add(new LocalizationKey("OPTIONS_QUALITY_HIGH").GetLocalized());
		QualityLabels.Add(new LocalizationKey("OPTIONS_QUALITY_MAXI").GetLocalized());
		this.LoadOptionsValues();
		// Runs at startup so the saved quality, volume and inversion take effect before the menu
		// is ever opened.
		this.ApplyOptions();
		this.Set(false);
	}

	private void OnEnable() {
		QualityButton.Select();
		QualityButton.OnSelect(null);
	}

	public void Set(bool visible) {
		// Menus with a CanvasGroup are shown through MenuCameraManager; others just toggle their
		// GameObject.
		if(this.GetComponent<CanvasGroup>() != null) {
			MenuCameraManager.SetMenuActive(this.gameObject, visible);
		} else {
			this.gameObject.SetActive(visible);
		}
		Singleton<CursorManager>.Instance.ShowCursor(visible);
		if(visible) {
			this.LoadOptionsValues();
		} else {
			// Clears axis state on close so input held in the menu does not carry over.
			Input.ResetInputAxes();
		}
		// With no main menu, the options are open over gameplay. The type name serves as the
		// reason for blur, HUD hiding and pause, so closing removes that same reason.
		if(!Singleton<MainMenuManager>.IsInstanced()) {
			Singleton<Utils>.Instance.SetBlur(visible);
			Singleton<PauseManager>.Instance.SetHUDHidden(visible, GetType().Name);
			Singleton<PauseManager>.Instance.SetGamePaused(visible, GetType().Name);
		}
	}

	/// <summary>
	/// Static, so the command-line and first-run quality choice is made once per process even if
	/// the menu is rebuilt.
	/// </summary>
	private static bool QualityLoaded = false;

	public void Apply() {
		SaveManager.GetSettingsData().SetInt("OPTIONS_QUALITY", (int)this.QualitySlider.value);
		SaveManager.GetSettingsData().SetFloat("OPTIONS_VOLUME_MASTER", this.MasterVolumeSlider.value);
		SaveManager.GetSettingsData().SetFloat("OPTIONS_VOLUME_RADIO", this.RadioVolumeSlider.value);
		SaveManager.GetSettingsData().SetInt("OPTIONS_INVERT_X", this.InvertXToggle.isOn ? 1 : 0);
		SaveManager.GetSettingsData().SetInt("OPTIONS_INVERT_Y", this.InvertYToggle.isOn ? 1 : 0);
		SaveManager.GetSettingsData().Save();
		this.ApplyOptions();
		this.Set(false);
		if(Singleton<MainMenuManager>.IsInstanced()) {
			MenuCameraManager.GoToMenu(Singleton<MainMenuManager>.Instance.gameObject);
		}
	}

	public void Cancel() {
		// The saved values overwrite slider changes that ApplyOptions has already previewed.
		this.RevertOptions();
		this.Set(false);
		if(Singleton<MainMenuManager>.IsInstanced()) {
			MenuCameraManager.GoToMenu(Singleton<MainMenuManager>.Instance.gameObject);
		}
	}

	private void Update() {
		if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == this.QualityButton.gameObject) {
			if(InputManager.GetButtonDown("Submit")) {
				// Submit cycles quality through 0, 1, 2 and 3, wrapping from 3 back to 0.
				this.QualitySlider.value = (this.QualitySlider.value + 1f) % 4f;
			}
		}
		if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == this.MasterVolumeButton.gameObject) {
			// Moves 0.5 per second at full deflection, so a 0..1 sweep takes two seconds. Unscaled
			// time is used because Set may have paused the game with a time scale of 0.
			this.MasterVolumeSlider.value += InputManager.GetAxisRaw("Horizontal") * SliderSpeed * Time.unscaledDeltaTime;
		}
		if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == this.RadioVolumeButton.gameObject) {
			this.RadioVolumeSlider.value += InputManager.GetAxisRaw("Horizontal") * SliderSpeed * Time.unscaledDeltaTime;
		}
		if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == this.InvertXButton.gameObject) {
			if(InputManager.GetButtonDown("Submit")) {
				this.InvertXToggle.isOn = !this.InvertXToggle.isOn;
			}
		}
		if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == this.InvertYButton.gameObject) {
			if(InputManager.GetButtonDown("Submit")) {
				this.InvertYToggle.isOn = !this.InvertYToggle.isOn;
			}
		}
		if(InputManager.GetButtonDown("Cancel")) {
			this.Cancel();
		}
	}

	/// <summary>
	/// The slider callbacks ignore the value and reapply everything from the current slider states.
	/// </summary>
	public void OnQuality(float value) {
		this.ApplyOptions();
	}

	public void OnMasterVolume(float value) {
		this.ApplyOptions();
	}

	public void OnRadioVolume(float value) {
		this.ApplyOptions();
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

	private void LoadOptionsValues() {
		SaveData data = SaveManager.GetSettingsData();
		if(!QualityLoaded) {
			// check for low-spec flag
			string[] launchArgs = Environment.GetCommandLineArgs();
			// A launch argument of exactly Low forces level 0. The -show-screen-selector argument
			// keeps the level QualitySettings already has, ignoring the saved one. Otherwise the
			// saved level is used when present.
			bool isLowSpec = Array.Exists(launchArgs, (a) => a == "Low");
			// check for screen selector
			bool hasScreenSelector = Array.Exists(launchArgs, (a) => a == "-show-screen-selector");

			// determine quality level
			int qualityLevel = QualitySettings.GetQualityLevel();
			if(isLowSpec) {
				qualityLevel = 0;
			} else if(!hasScreenSelector) {
				if(data.HasKey("OPTIONS_QUALITY")) {
					qualityLevel = data.GetInt("OPTIONS_QUALITY");
				}
			}


			QualitySlider.value = qualityLevel;
			QualityValueText.text = this.QualityLabels[(int)this.QualitySlider.value].ToUpper();
			this.RefreshVolumeLabels();
			// Writing the chosen level back means the unconditional GetInt below always finds the
			// key.
			data.SetInt("OPTIONS_QUALITY", qualityLevel);
			data.Save();
			QualitySettings.SetQualityLevel((int)this.QualitySlider.value, true);
			QualityLoaded = true;
		}

		this.QualitySlider.value = data.GetInt("OPTIONS_QUALITY");
		// A missing volume key defaults to full (1), and a missing inversion key to off.
		this.MasterVolumeSlider.value = data.HasKey("OPTIONS_VOLUME_MASTER") ? data.GetFloat("OPTIONS_VOLUME_MASTER") : 1f;
		this.RadioVolumeSlider.value = data.HasKey("OPTIONS_VOLUME_RADIO") ? data.GetFloat("OPTIONS_VOLUME_RADIO") : 1f;
		this.InvertXToggle.isOn = data.HasKey("OPTIONS_INVERT_X") ? data.GetInt("OPTIONS_INVERT_X") == 1 : false;
		this.InvertYToggle.isOn = data.HasKey("OPTIONS_INVERT_Y") ? data.GetInt("OPTIONS_INVERT_Y") == 1 : false;
	}

	private void ApplyOptions() {
		UnityEngine.QualitySettings.SetQualityLevel((int)this.QualitySlider.value, true);
		this.QualityValueText.text = this.QualityLabels[(int)this.QualitySlider.value].ToUpper();
		this.RefreshVolumeLabels();
		// Maps the 0..1 sliders to mixer decibels with the same curve MusicManager uses: 0 gives
		// -80 dB, 0.25 gives -40 dB and 1 gives 0 dB.
		Singleton<MusicManager>.Instance.SfxGroup.audioMixer.SetFloat("masterVolume", Mathf.Lerp(-80f, 0f, Mathf.Sqrt(this.MasterVolumeSlider.value)));
		Singleton<MusicManager>.Instance.RadioGroup.audioMixer.SetFloat("radioVolume", Mathf.Lerp(-80f, 0f, Mathf.Sqrt(this.RadioVolumeSlider.value)));
		InputManager.InvertX = this.InvertXToggle.isOn;
		InputManager.InvertY = this.InvertYToggle.isOn;
	}

	private void RevertOptions() {
		this.LoadOptionsValues();
		this.ApplyOptions();
	}

	private void RefreshVolumeLabels() {
		this.MasterValueText.text = Utils.ToPct(this.MasterVolumeSlider.value);
		this.RadioValueText.text = Utils.ToPct(this.RadioVolumeSlider.value);
	}
}
