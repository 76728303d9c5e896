/*
 * Options panel for mouse and pad input. Show loads saved values into the widgets and follows pad
 * connect events until Hide. Widget changes are routed to OnChange, and Apply writes the values to
 * the settings save and to the InputManager statics, then clears Changed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MenuControls : MenuObject
	{
		public MenuNavigationBar InvertX;

		public MenuNavigationBar InvertY;

		public MenuNavigationBar WalkRun;

		public MenuSlider MouseSensivity;

		public MenuSlider PadSensivity;

		public Button PadControls;

		public MenuControls()
		{
		}

		public override void Start()
		{
			base.Start();
			this.InvertX.Changed += new Action<MenuNavigationBar>(this.OnChange);
			this.InvertY.Changed += new Action<MenuNavigationBar>(this.OnChange);
			this.WalkRun.Changed += new Action<MenuNavigationBar>(this.OnChange);
		}

		private void OnEnable()
		{
			// Slider changes go to OnChange, and the new value itself is ignored.
			this.MouseSensivity.MySlider.onValueChanged.AddListener(delegate(float p)
			{
				this.OnChange();
			});
			this.PadSensivity.MySlider.onValueChanged.AddListener(delegate(float p)
			{
				this.OnChange();
			});
		}

		public override void Hide()
		{
			base.Hide();
			Singleton<InputManager>.Instance.OnConnectDisconect -= new Action(this.OnPadConnectedDisconnected);
		}

		public override void Show(bool selectFirst)
		{
			base.Show(selectFirst);
			this.LoadValues();
			// Calling this once sets the button state for pads that are already connected, before
			// subscribing for later changes.
			this.OnPadConnectedDisconnected();
			Singleton<InputManager>.Instance.OnConnectDisconect += new Action(this.OnPadConnectedDisconnected);
		}

		public override void BackToDefaults()
		{
			// Defaults only set the widgets; they reach the save and InputManager once Apply runs.
			this.MouseSensivity.SetValue(0.5f);
			this.PadSensivity.SetValue(0.5f);
			this.InvertX.SetValue(0f);
			this.InvertY.SetValue(0f);
			this.WalkRun.SetValue(0f);
		}

		public override void Apply()
		{
			SaveSystem.SaveData settingsData = SaveSystem.SaveManager.GetSettingsData();
			settingsData.SetFloat("OPTIONS_MOUSE_SENSIVITY", this.MouseSensivity.GetValue());
			settingsData.SetFloat("OPTIONS_PAD_SENSIVITY", this.PadSensivity.GetValue());
			InputManager.PadSensivity = this.PadSensivity.GetValue();
			InputManager.MouseSensivity = this.MouseSensivity.GetValue();
			InputManager.InvertX = this.InvertX.GetValueBool();
			InputManager.InvertY = this.InvertY.GetValueBool();
			// WalkRun is stored as an int, and only the value 1 turns it on.
			InputManager.WalkRun = (this.WalkRun.GetValueInt() == 1);
			settingsData.SetInt("OPTIONS_INVERT_X", this.InvertX.GetValueInt());
			settingsData.SetInt("OPTIONS_INVERT_Y", this.InvertY.GetValueInt());
			settingsData.SetInt("WALK_RUN", this.WalkRun.GetValueInt());
			settingsData.Save();
			this.Changed = false;
		}

		public void LoadValues()
		{
			SaveSystem.SaveData settingsData = SaveSystem.SaveManager.GetSettingsData();
			// Missing keys fall back to the same defaults as BackToDefaults: 0.5 for the
			// sensitivities and 0 for the toggles.
			if (settingsData.HasKey("WALK_RUN"))
			{
				this.WalkRun.SetValue((float)settingsData.GetInt("WALK_RUN"));
			}
			else
			{
				this.WalkRun.SetValue(0f);
			}
			if (settingsData.HasKey("OPTIONS_INVERT_X"))
			{
				this.InvertX.SetValue((float)settingsData.GetInt("OPTIONS_INVERT_X"));
			}
			else
			{
				this.InvertX.SetValue(0f);
			}
			if (settingsData.HasKey("OPTIONS_INVERT_Y"))
			{
				this.InvertY.SetValue((float)settingsData.GetInt("OPTIONS_INVERT_Y"));
			}
			else
			{
				this.InvertY.SetValue(0f);
			}
			if (settingsData.HasKey("OPTIONS_MOUSE_SENSIVITY"))
			{
				this.MouseSensivity.SetValue(settingsData.GetFloat("OPTIONS_MOUSE_SENSIVITY"));
			}
			else
			{
				this.MouseSensivity.SetValue(0.5f);
			}
			if (settingsData.HasKey("OPTIONS_PAD_SENSIVITY"))
			{
				this.PadSensivity.SetValue(settingsData.GetFloat("OPTIONS_PAD_SENSIVITY"));
			}
			else
			{
				this.PadSensivity.SetValue(0.5f);
			}
			// Changed is cleared last so the freshly loaded values count as the unmodified state.
			this.Changed = false;
		}

		public void OnPadConnectedDisconnected()
		{
			// The pad controls button is usable only while at least one joystick is connected, and
			// its text style follows that state.
			this.PadControls.interactable = (InputManager.GetJoystickCount() > 0);
			if (!this.PadControls.interactable)
			{
				this.PadControls.GetComponent<BoldTextButton>().SetDisabled();
				return;
			}
			this.PadControls.GetComponent<BoldTextButton>().SetNormal();
		}
	}
}
