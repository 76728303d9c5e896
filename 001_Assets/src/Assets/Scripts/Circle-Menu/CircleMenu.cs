/*
 * Runs a gamepad radial menu of quick actions for the machine the player is controlling. Show
 * activates it, fades it in through ShowBlur while slowing game time, and PrepareForMachine fills
 * the four CircleMenuIcon slots from the machine's circle setup and wires each slot's button to a
 * machine action. While the menu is active, Update closes it when Submit or CircleMenu is
 * released, fires the selected button once the stick is centred, and refreshes slot states through
 * ParseIcons. Back fades out with HideBlur, restores the time scale and deactivates the object.
 * The slot list and the machine field are shared by setup, the click handlers and the per-frame
 * refresh.
 */
using static EnterVehicleController;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace GoldDigger {
	public class CircleMenu : Singleton<CircleMenu> {
		[Serializable]
		public class Icons {
			public enum IconType {
				Engine,
				Diff,
				Repair,
				Lights,
				Handbrake,
				ExitMachine,
				None
			}
			public List<Sprite> Img;
			public List<string> Text;
			public IconType MyType;
		}

		[Serializable]
		public class CircleMenuSetup {
			public Icons.IconType Up;
			public Icons.IconType Down;
			public Icons.IconType Left;
			public Icons.IconType Right;
		}

		public List<Icons> MyIcons;
		public Blur Blur;
		public CanvasGroup MyCanvasGroup;
		public bool IsShowed;
		public CircleMenuIcon Up;
		public CircleMenuIcon Down;
		public CircleMenuIcon Left;
		public CircleMenuIcon Right;
		public Text MyText;
		private MachineController _MyMachineController;
		public Button Center;
		public float ShowSpeed = 10;
		/// <summary>
		/// Filled by PrepareForMachine in the order Down, Up, Left, Right; it stays empty until the
		/// first Show, so ParseIcons does nothing before then.
		/// </summary>
		private List<CircleMenuIcon> _MyIconsInMenu = new List<CircleMenuIcon>();

		private Rewired.Integration.UnityUI.RewiredStandaloneInputModule eventSystem;

		/// <summary>
		/// Leaves the menu hidden, transparent and non-interactive until Show; the Blur component
		/// is looked up on the main camera.
		/// </summary>
		public void Start() {
			eventSystem = UnityEngine.Object.FindObjectOfType<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
			Blur = Camera.main.gameObject.GetComponent<Blur>();
			MyCanvasGroup = GetComponent<CanvasGroup>();
			MyCanvasGroup.alpha = 0;
			MyCanvasGroup.interactable = false;
			gameObject.SetActive(false);
			base.Awake();
			InputManager.Instance.onUsedControllerChange += Instance_onUsedControllerChange;
		}

		/// <summary>
		/// Closes the menu when input moves off the joystick, since Show refuses keyboard input.
		/// </summary>
		void Instance_onUsedControllerChange(Rewired.ControllerType controllerType) {
			if (controllerType != Rewired.ControllerType.Joystick) {
				Back();
			}
		}


		public void Update() {
			// Releasing Submit or the CircleMenu button closes the menu.
			if (InputManager.GetButtonUp("Submit") || InputManager.GetButtonUp("CircleMenu")) {
				Back();
			}
			// The stick at rest confirms the choice: the button selected by pushing toward a slot
			// gets its onClick invoked, then selection returns to Center. This runs on every frame
			// the axes read zero, so whichever button is selected, Center included, is invoked on
			// each such frame.
			if (InputManager.GetAxis("UI_Vertical") == 0 && InputManager.GetAxis("UI_Horizontal") == 0) {
				GameObject gameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
				if (gameObject != null && gameObject.GetComponent<UnityEngine.UI.Button>()) {
					gameObject.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				}
				OnSelect();
			}
			ParseIcons();
		}

		public void Show() {
			// Opens only for gamepad input, only when not already shown, and only while the player
			// controls a machine.
			if (!InputManager.IsKeyboard() && !IsShowed && Singleton<Player>.Instance.GetControlledMachine()) {
				InputManager.EnableMap("UI", false, false);
				this.gameObject.SetActive(true);
				// Stops a running HideBlur so it cannot keep lowering alpha or deactivate the
				// object after this show starts.
				StopAllCoroutines();

				// StartCoroutine runs ShowBlur up to its first yield at once, so IsShowed is
				// already true when Show returns.
				StartCoroutine(ShowBlur());
				PrepareForMachine(Singleton<Player>.Instance.GetControlledMachine());
				OnSelect();
			}
		}

		public void Back() {
			if (IsShowed) {
				// Cancels a fade-in still in progress before fading out.
				StopAllCoroutines();
				StartCoroutine(HideBlur());
			}
		}

		public void Engine() {

		}
		public void Lights() {

		}
		public void Dyfer() {

		}
		public void Handbrake() {

		}

		/// <summary>
		/// Fades in with unscaled time because it lowers Time.timeScale while running. ShowSpeed 10
		/// reaches full alpha in about 0.1 s of real time. InverseLerp clamps to 0..1: alpha 0
		/// gives scale 0, alpha 0.5 about 0.59, and alpha 0.85 or more gives 1. After the loop the
		/// scale is fixed at 0.15.
		/// </summary>
		public IEnumerator ShowBlur() {
			IsShowed = true;
			MyCanvasGroup.interactable = true;
			// Submit and cancel are both mapped to the same input name while the menu is open;
			// HideBlur restores Submit and Cancel.
			eventSystem.submitButton = "a";
			eventSystem.cancelButton = "a";
			while (MyCanvasGroup.alpha < 1) {
				yield return new WaitForEndOfFrame();
				MyCanvasGroup.alpha += Time.unscaledDeltaTime * ShowSpeed;
				MyCanvasGroup.alpha = Mathf.Clamp01(MyCanvasGroup.alpha);
				Time.timeScale = Mathf.InverseLerp(1, 0.15f, 1 - MyCanvasGroup.alpha);
			}
			Time.timeScale = 0.15f;
			yield return new WaitForEndOfFrame();
		}
		/// <summary>
		/// Reverses the fade: the time scale follows the same curve as alpha falls and is set back
		/// to 1 at alpha 0. The object is deactivated one frame later, which also stops Update.
		/// </summary>
		public IEnumerator HideBlur() {
			InputManager.UpdatePlayerState();
			IsShowed = false;
			eventSystem.submitButton = "Submit";
			eventSystem.cancelButton = "Cancel";
			MyCanvasGroup.interactable = false;
			while (MyCanvasGroup.alpha > 0) {
				yield return new WaitForEndOfFrame();
				MyCanvasGroup.alpha -= Time.unscaledDeltaTime * ShowSpeed;
				MyCanvasGroup.alpha = Mathf.Clamp01(MyCanvasGroup.alpha);
				Time.timeScale = Mathf.InverseLerp(1, 0.15f, 1 - MyCanvasGroup.alpha);
			}
			Time.timeScale = 1;
			yield return new WaitForEndOfFrame();
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Returns focus to Center and resets the label to Exit; CircleMenuIcon overwrites the
		/// label while one of its slots is selected.
		/// </summary>
		public void OnSelect() {
			Center.Select();
			Center.OnSelect(null);
			MyText.text = "Exit";
		}

		/// <summary>
		/// Returns the first MyIcons entry of the given type, or null if there is none.
		/// PrepareForMachine reads MyType from the result, so every type in a machine's setup needs
		/// an entry.
		/// </summary>
		public Icons GetIcon(Icons.IconType type) {
			return MyIcons.FirstOrDefault(p => p.MyType == type);
		}

		/// <summary>
		/// Listeners are cleared before adding, so reopening the menu does not stack handlers.
		/// Handlers read _MyMachineController when clicked, not when added. ParseIcons overwrites
		/// these initial Engine, Diff, Handbrake and Lights states on the next frame.
		/// </summary>
		public void PrepareForMachine(MachineController machine) {
			Down.MyIcon = GetIcon(machine.GetCircleSetup().Down);
			Up.MyIcon = GetIcon(machine.GetCircleSetup().Up);
			Left.MyIcon = GetIcon(machine.GetCircleSetup().Left);
			Right.MyIcon = GetIcon(machine.GetCircleSetup().Right);
			_MyIconsInMenu.Clear();
			_MyIconsInMenu.Add(Down);
			_MyIconsInMenu.Add(Up);
			_MyIconsInMenu.Add(Left);
			_MyIconsInMenu.Add(Right);
			_MyMachineController = machine;
			foreach (var current in this._MyIconsInMenu) {
				switch (current.MyIcon.MyType) {
					case Icons.IconType.Engine:
						current.SetState(_MyMachineController.IsEngineStarted);
						current.GetComponent<Button>().onClick.RemoveAllListeners();
						current.GetComponent<Button>().onClick.AddListener(delegate
						{
							MachineController componentInParent = _MyMachineController;
							if (!componentInParent.IsEngineStarted) {
								componentInParent.StartEnginestarter();
								return;
							}
							componentInParent.StopEngine(StopEngineCause.Operator);
						});
						break;
					case Icons.IconType.Diff:
						current.SetState(_MyMachineController.DifferentialOn);
						current.GetComponent<Button>().onClick.RemoveAllListeners();
						current.GetComponent<Button>().onClick.AddListener(delegate
						{
							MachineController componentInParent = _MyMachineController;
							componentInParent.SwitchDifferential();
						});
						break;
					case Icons.IconType.Handbrake:
						current.SetState(_MyMachineController.HandbrakeOn);
						current.GetComponent<Button>().onClick.RemoveAllListeners();
						current.GetComponent<Button>().onClick.AddListener(delegate
						{
							MachineController componentInParent = _MyMachineController;
							componentInParent.SwitchHandbrake();
						});
						break;
					case Icons.IconType.Lights:
						// Light state index: 0 off, 1 on, 2 on with long lights.
						current.SetState(_MyMachineController.Lights.SwitchedOn ? _MyMachineController.Lights.LongLightsOn ? 2 : 1 : 0);
						current.GetComponent<Button>().onClick.RemoveAllListeners();
						current.GetComponent<Button>().onClick.AddListener(delegate
						{
							MachineController componentInParent = _MyMachineController;
							componentInParent.Lights.SwitchLights();
						});
						break;
					case Icons.IconType.ExitMachine:
						current.SetState(0);
						current.GetComponent<Button>().onClick.RemoveAllListeners();
						current.GetComponent<Button>().onClick.AddListener(delegate
						{
							MachineController componentInParent = _MyMachineController;
							bool flag = componentInParent.IsControlled();
							LocalizationKey localizationKey = componentInParent.ReasonWhyCantExitTheMachine();
							// Exiting needs no blocking reason and a velocity under 5. Otherwise a
							// hint shows the reason key, or HINT_MACHINE_MOVING when there is
							// none, for 5 seconds. The menu closes in every case.
							bool flag2 = localizationKey == null && componentInParent.GetVelocity() < 5f;
							if (flag && flag2) {
								componentInParent.EnterVehicle.BeginTransition(PlayerState.GettingOutMachine, false, false, false);
							}
							if (flag && !flag2) {
								Singleton<HUD>.Instance.ShowHint((localizationKey == null) ? "HINT_MACHINE_MOVING" : localizationKey.GetKey(), 5f, string.Empty);
							}
							this.Back();
						});
						break;
					// None slots get state 0 and no new listener.
					case Icons.IconType.None:
						current.SetState(0);
						break;
				}
			}
		}

		/// <summary>
		/// Runs every frame while the menu is open, so slot icons follow machine changes made by
		/// the click handlers or elsewhere.
		/// </summary>
		void ParseIcons() {
			foreach (CircleMenuIcon current in this._MyIconsInMenu) {
				switch (current.MyIcon.MyType) {
					case Icons.IconType.Engine:
						// Engine index is 2 while EngineStartedTime + TimeToStartEngine is still
						// ahead of real time, 1 when stopped and 0 when running. Example: an
						// engine started at 10 s with 3 s to start shows 2 until 13 s.
						if (!_MyMachineController.IsEngineStarted || _MyMachineController.EngineStartedTime + _MyMachineController.TimeToStartEngine > Time.realtimeSinceStartup) {
							current.SetState((_MyMachineController.EngineStartedTime + _MyMachineController.TimeToStartEngine > Time.realtimeSinceStartup) ? 2 : 1);
						} else {
							current.SetState(!_MyMachineController.IsEngineStarted);
						}
						break;
					case Icons.IconType.Diff:
						current.SetState(_MyMachineController.DifferentialOn);
						break;
					case Icons.IconType.Handbrake:
						// Handbrake index is inverted here: 0 while on, 1 while off.
						current.SetState(!_MyMachineController.HandbrakeOn);
						break;
					case Icons.IconType.Lights:
						current.SetState(_MyMachineController.Lights.SwitchedOn ? _MyMachineController.Lights.LongLightsOn ? 2 : 1 : 0);
						break;
				}
			}
		}
	}

}
