/*
 * Keeps an on-screen list of the controls for whatever machine the player is driving, or for
 * walking when no machine is controlled. Start grows a pool of rows by cloning the first template
 * row. Update rebuilds the list only when the scheme, the input device or the input map changes,
 * and never while the menu is showing. SetControlScheme fills pool rows from the end downward and
 * hides the rest. The panel height is 60 units per active row, eased by a coroutine that
 * ToggleControls starts on the HUD singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;

[System.Serializable] public class ControlsPanel
{
	public GameObject Controls;
	public float ToggleSpeed = 10f;

	public List<GameObject> Entries;
	public Text Title;
	public Text ShowControls;
	public Text HideControls;
	public Image TogglePrompt;
	public CanvasGroup EntriesGroup, ToggleGroup;


	/// <summary>
	/// Scheme shown last. It stays null until the first rebuild, which forces that rebuild on the
	/// first Update the menu allows.
	/// </summary>
	private ControlScheme CurrentScheme;
	private RectTransform ControlsRect;
	private Coroutine ToggleCoroutine;
	/// <summary>
	/// Whether the panel is expanded. Only ToggleControls flips it, and SetControlScheme reads it
	/// to resize at once.
	/// </summary>
	private bool Show;
	/// <summary>
	/// Index of the next pool row to fill. It counts down during a rebuild and ends one below the
	/// lowest filled row.
	/// </summary>
	private int ControlId;
	private bool _LastWasKeyboard = true;

	public float DefaultHeight;
	private float ToggleXOffset;
	private bool MapChanged;


	/// <summary>
	/// Counts rows active in the hierarchy, so a row under an inactive parent is not counted. This
	/// count drives the 60-units-per-row height.
	/// </summary>
	public int ActiveSchemes {
		get {
			int num = 0;
			foreach (var ent in Entries) {
				if (ent.activeInHierarchy)
					num++;
			}
			return num;
		}
	}

	public void Start()
	{
		ControlsRect = Controls.GetComponent<RectTransform>();
		ToggleXOffset = ControlsRect.anchoredPosition.x;

		Singleton<LocaleManager>.Instance.LoadText(ShowControls, "CONTROLS_PANEL_SHOW");
		Singleton<LocaleManager>.Instance.LoadText(HideControls, "CONTROLS_PANEL_HIDE");

		// The handler only raises a flag and Update does the rebuild later, so a map change made
		// during the menu waits until the menu closes.
		InputManager.OnMapChanged += () => {
			MapChanged = true;
		};

		// Clones the first row 35 times, giving a pool of 36 rows counting the template, all under
		// the template's parent.
		for (int i = 0; i< 35;i++) { 
			GameObject instance = GameObject.Instantiate(Entries[0].gameObject);
			instance.transform.SetParent(Entries[0].transform.parent);
			// Reparenting keeps world scale by default, so the local scale is reset to match the
			// template.
			instance.transform.localScale = Vector3.one;
			Entries.Add(instance);
		}
	}

	public void Update()
	{
		MachineController machine = Singleton<Player>.Instance.GetControlledMachine();

		// Fallback is the walker's scheme, passing whether the current device is not a keyboard.
		ControlScheme scheme = machine != null ? machine.GetControlScheme() : null;
		if (scheme == null)
			scheme = RigidbodyFPSWalker.GetControlScheme(true, !InputManager.IsKeyboard());

		// Rebuilds when nothing was shown yet, the scheme differs, the device swapped between
		// keyboard and another, or the map flag is set. MapChanged is cleared only when a rebuild
		// actually runs.
		if (CurrentScheme == null || !CurrentScheme.CompareWith(scheme) || _LastWasKeyboard != InputManager.IsKeyboard() || MapChanged)
		{
			if (!Singleton<GoldDigger.MenuManager>.Instance.IsShowed)
			{
				SetControlScheme(scheme);
				MapChanged = false;
			}
		}

		// Recorded even when the menu blocked the rebuild, so a device switch seen only while the
		// menu is open no longer counts once it closes.
		_LastWasKeyboard = InputManager.IsKeyboard();
	}

	void SetControlScheme(ControlScheme scheme)
	{
		Singleton<LocaleManager>.Instance.LoadText(Title, scheme.Title.GetKey());

		// Fixed entry used only to look up the toggle prompt's sprite for the current device.
		ControlEntry toggle = new ControlEntry("LABEL", "Objective", "Walk");
		TogglePrompt.sprite = InputManager.IsKeyboard() ?
			Singleton<ButtonsManager>.Instance.GetButton(toggle.KeyboardKey) :
			Singleton<ButtonsManager>.Instance.GetButtonJoy(toggle.JoystickName);

		ControlId = Entries.Count - 1;

		// The trailing unlabelled entry is removed from the scheme's own list, not from a copy, so
		// later calls no longer see it either.
		if(scheme.Entries.Last().Label == null)
		{
			scheme.Entries.Remove(scheme.Entries.Last());
		}

		// Copies and reverses the list so the last scheme entry lands in the last pool row and
		// scheme order matches row order. Example: 36 rows and 5 placed entries fill rows 31 to
		// 35.
		List<ControlEntry> entries = new List<ControlEntry>(scheme.Entries);
		entries.Reverse();

		foreach (var ent in entries)
		{
			// A null label makes an empty spacer row, and the IMAGE_LINE key makes a separator
			// row.
			if (ent.Label == null)
				AddSpace();
			else if (ent.Label.GetKey() == "IMAGE_LINE")
				AddLine();
			else
			{
				AddControlEntry(ent);
			}
		}

		// Hides every row at or below ControlId, which is every row this rebuild did not fill. In
		// the example above that is rows 0 to 30.
		for (int i = 0; i <= ControlId; i++)
		{
			Entries[i].SetActive(false);
		}

		// When expanded, snaps straight to the new height and cancels any tween, whose target was
		// computed from the old row count.
		if(Show)
		{
			float maxH = 60f * ActiveSchemes;
			var size = ControlsRect.sizeDelta;
			size.y = maxH;
			ControlsRect.sizeDelta = size;

			if (ToggleCoroutine != null)
				Singleton<HUD>.Instance.StopCoroutine(ToggleCoroutine);
			ToggleCoroutine = null;
		}
		
		CurrentScheme = scheme;
	}

	void AddLine()
	{
		var ent = Entries[ControlId];
		ent.SetActive(true);

		ent.transform.GetChild(0).gameObject.SetActive(false);
		ent.transform.GetChild(1).gameObject.SetActive(false);
		ent.transform.GetChild(2).gameObject.SetActive(true);
		ent.transform.GetChild(3).gameObject.SetActive(false);
		ControlId--;
	}

	void AddControlEntry(ControlEntry o)
	{
		// Entries with a special alternative go through SpecialControlEntry instead of a plain
		// sprite.
		if (o.SpecialAltEntry != null)
		{
			AddSpecialControlEntry(o);
			return;
		}
		AddControlEntry(GetSprite(o), o.Label);
	}

	public Sprite GetSprite(ControlEntry o)
	{
		// On a keyboard device, the key sprite is used when a key is set, otherwise the mouse
		// sprite by name. On other devices the joystick sprite is used, or null when no joystick
		// name is set, and the sprite overload of AddControlEntry then skips the entry without
		// using a row.
		Sprite sprite;
		if (InputManager.GetDevice() == InputDevice.Keyboard)
		{
			if (o.KeyboardKey != KeyCode.None)
				sprite = Singleton<ButtonsManager>.Instance.GetButton(o.KeyboardKey);
			else
				sprite = Singleton<ButtonsManager>.Instance.GetButtonMouse(o.MouseName);
		}
		else if (!string.IsNullOrEmpty(o.JoystickName))
		{
			sprite = Singleton<ButtonsManager>.Instance.GetButtonJoy(o.JoystickName);
		}
		else
		{
			return null;
		}

		return sprite;
	}

	void AddSpecialControlEntry(ControlEntry o)
	{
		var ent = Entries[ControlId];

		// Children 0 and 3 are not touched, so they keep whatever state the row's previous use
		// left.
		ent.transform.GetChild(2).gameObject.SetActive(false);
		ent.transform.GetChild(1).gameObject.SetActive(true);
		ent.SetActive(true);

		// includeInactive is true, so the component and the Text are found even under hidden
		// children.
		SpecialControlEntry entc = ent.GetComponentInChildren<SpecialControlEntry>(true);
		if (entc)
			entc.SetSpecialControlEntry(o);
		Singleton<LocaleManager>.Instance.LoadText(ent.GetComponentInChildren<Text>(true), o.Label.GetKey());
		ControlId--;
	}

	/// <summary>
	/// Unlike the sprite overload, this overload and the next two only switch on child 0.
	/// GetComponentInChildren without includeInactive takes the first Image on an active object.
	/// </summary>
	void AddControlEntry(KeyCode key, LocalizationKey label)
	{
		var ent = Entries[ControlId];
		ent.SetActive(true);

		ent.transform.GetChild(0).gameObject.SetActive(true);
		ent.GetComponentInChildren<Image>().sprite = Singleton<ButtonsManager>.Instance.GetButton(key);

		Singleton<LocaleManager>.Instance.LoadText(ent.GetComponentInChildren<Text>(), label.GetKey());
		ControlId--;
	}

	void AddControlEntry(string joykey, LocalizationKey label)
	{
		var ent = Entries[ControlId];
		ent.SetActive(true);

		ent.transform.GetChild(0).gameObject.SetActive(true);
		ent.GetComponentInChildren<Image>().sprite = Singleton<ButtonsManager>.Instance.GetButtonJoy(joykey);

		Singleton<LocaleManager>.Instance.LoadText(ent.GetComponentInChildren<Text>(), label.GetKey());
		ControlId--;
	}

	void AddControlEntryMouse(string joykey, LocalizationKey label)
	{
		var ent = Entries[ControlId];
		ent.SetActive(true);

		ent.transform.GetChild(0).gameObject.SetActive(true);
		ent.GetComponentInChildren<Image>().sprite = Singleton<ButtonsManager>.Instance.GetButtonMouse(joykey);

		Singleton<LocaleManager>.Instance.LoadText(ent.GetComponentInChildren<Text>(), label.GetKey());
		ControlId--;
	}

	void AddControlEntry(Sprite sprite, LocalizationKey label)
	{
		// A null sprite skips the entry and leaves ControlId unchanged, so the next entry takes
		// this row.
		if (sprite == null)
		{
			return;
		}
		var ent = Entries[ControlId];
		ent.SetActive(true);

		ent.transform.GetChild(0).gameObject.SetActive(true);
		ent.transform.GetChild(1).gameObject.SetActive(true);
		ent.transform.GetChild(2).gameObject.SetActive(false);
		ent.transform.GetChild(3).gameObject.SetActive(false);
		ent.GetComponentInChildren<Image>().sprite = sprite;

		Singleton<LocaleManager>.Instance.LoadText(ent.GetComponentInChildren<Text>(), label.GetKey());
		ControlId--;
	}

	void AddSpace()
	{
		var ent = Entries[ControlId];
		ent.SetActive(true);

		ent.transform.GetChild(0).gameObject.SetActive(false);
		ent.transform.GetChild(1).gameObject.SetActive(false);
		ent.transform.GetChild(2).gameObject.SetActive(false);
		ent.transform.GetChild(3).gameObject.SetActive(false);
		ControlId--;
	}

	public void ToggleControls()
	{
		// Ignored while the HUD is inactive, because the tween runs as a coroutine on the HUD.
		if (!Singleton<HUD>.Instance.isActiveAndEnabled)
			return;

		Show = !Show;

		if (ToggleCoroutine != null)
			Singleton<HUD>.Instance.StopCoroutine(ToggleCoroutine);

		ToggleCoroutine = Singleton<HUD>.Instance.StartCoroutine(DoControlsTween());
	}

	/// <summary>
	/// The target is taken once, when the tween starts: 60 per active row when showing and 0 when
	/// hiding. Example: 5 rows gives 300.
	/// </summary>
	private IEnumerator DoControlsTween()
	{
		Vector2 controlsPosition = ControlsRect.anchoredPosition;
		float maxH = 60f * ActiveSchemes;
		float destPos = Show ? maxH : 0;

		ShowControls.enabled = !Show;
		HideControls.enabled = Show;

		// Each frame tweens toward the target with a factor of deltaTime times 5, then snaps
		// exactly once the height is within 0.05 units.
		while (Mathf.Abs(ControlsRect.sizeDelta.y - destPos) > 0.05f)
		{
			var size = ControlsRect.sizeDelta;

			size.y = Utils.Tween(size.y, destPos, Time.deltaTime * 5f);

			ControlsRect.sizeDelta = size;

			yield return null;
		}
		var siz = ControlsRect.sizeDelta;
		siz.y = destPos;
		ControlsRect.sizeDelta = siz;
		ToggleCoroutine = null;
	}
}
