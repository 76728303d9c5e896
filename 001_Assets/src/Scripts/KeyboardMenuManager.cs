/*
 * Drives the controls options page: a navigation bar picks walking, one of the machine schemes or
 * the global controls, and the page builds one row per binding from alternating templates. Each
 * row carries a ChangeControl, so a click goes to OnBClick, which locks the page and shows a
 * prompt. When the row reports a captured input, OnClickedKey applies it with Replace and rebuilds
 * the list. Bindings persist through Rewired's user data store: OnEnable saves a snapshot, Apply
 * saves, and Hide and LoadOptionsValues reload, so edits that are not applied are dropped on hide.
 * ForPad switches the whole page between joystick and keyboard/mouse bindings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Rewired.Integration.UnityUI;
using UnityEngine.EventSystems;
using GoldDigger;
public class KeyboardMenuManager : MenuObject
{
    public GameObject EnterKeyCanvas;
    public GameObject AcceptKey;
    public Text AcceptKeyActionText;
    public Text AcceptKeyText;
    /// <summary>
    /// Selects joystick bindings when true, keyboard and mouse when false; also decides which input
    /// device may start a rebind.
    /// </summary>
    public bool ForPad = false;
    public Button KeyChoiceTemplateNotPair;
    public Button KeyChoiceTemplatePair;
    public Transform Content;

    public MenuNavigationBar MachineChoose;

    public Selectable BackBtn;
    public Selectable DefaultBtn;
    public Selectable ApplyBtn;
    public Selectable SteeringForBtn;
    /// <summary>
    /// Rows currently shown; they are destroyed and recreated on each refresh.
    /// </summary>
    List<Button> Keybindings = new List<Button>();


    public RewiredStandaloneInputModule eventSystem;

    ControlScheme _currentScheme = null;
    List<ControlScheme> _allSchemes = new List<ControlScheme>();

    CanvasGroup _myCanvasGroup;

    /// <summary>
    /// Map name of the shown scheme that is not "Default"; BackToDefaults reloads this map.
    /// </summary>
    string _currentMapName;

    float lastAxisValue = 0;

    CursorLockMode prevLockMode = CursorLockMode.None;

    ChangeControl currentChangeControl = null;


    /// <summary>
    /// Sibling index of a row under Content that should regain focus after a rebuild, or -1 for
    /// none.
    /// </summary>
    int lastSelectedIndex = -1;
    /// <summary>
    /// Scheme index last passed to ShowKeybindingsForMachine, replayed when the input device
    /// changes.
    /// </summary>
    int lastShowedKeybindings = -1;

    /// <summary>
    /// The scheme list must be loaded before CreateChoose, since the bar options are built from it.
    /// </summary>
    public override void Awake()
	{
        base.Awake();
        eventSystem = FindObjectOfType<RewiredStandaloneInputModule>();
        _myCanvasGroup = GetComponent<CanvasGroup>();

        MachineChoose.Changed += MachineChoose_OnValueChanged;
        LoadOptionsValues();
        LoadAllControls();
        CreateChoose();
        MachineChoose.Value = 0;
    }


    void OnDisable()
    {
        Singleton<InputManager>.Instance.onUsedControllerChange -= Instance_onUsedControllerChange;
    }

    /// <summary>
    /// Rows are destroyed and rebuilt for the new device, so the focused row's position is recorded
    /// first and focus is restored by index after the frame ends.
    /// </summary>
    private void Instance_onUsedControllerChange(Rewired.ControllerType controllerType)
    {
        lastSelectedIndex = -1;

        if (EventSystem.current.currentSelectedGameObject)
            Debug.Log(EventSystem.current.currentSelectedGameObject.name);

        if (EventSystem.current.currentSelectedGameObject != null)
            if (EventSystem.current.currentSelectedGameObject.transform.parent.gameObject == Content.transform.gameObject)
            {
                lastSelectedIndex = EventSystem.current.currentSelectedGameObject.transform.GetSiblingIndex();
                Debug.Log(lastSelectedIndex);
            }

        ShowKeybindingsForMachine(lastShowedKeybindings);

        if (lastSelectedIndex != -1)
        {
            StartCoroutine(SelectKeyGameobject());
        }
        else
        {
            StartCoroutine(SelectMachineButton());
        }
    }

    public override void Show(bool selectFirst)
    {
        InputManager.ForDefaultLayout = true;
        // With a popup open or unsaved changes on the last menu, the page is shown without
        // rebuilding or discarding the pending state.
        if (Singleton<MenuManager>.Instance.PopUp.gameObject.activeInHierarchy || Singleton<MenuManager>.Instance.LastOpenMenu.Changed)
        {
            base.Show(selectFirst);

        }
        else
        {
            base.Show(selectFirst);
            ShowKeybindingsForMachine(MachineChoose.Value - 1);
            
            OnKeyDiscard();
            SteeringForBtn.GetComponent<BoldTextButton>().SetHighLight(true);
            Changed = false;

           
        }
    }
    public override void Hide(   )
    {
        base.Hide();
        // Reloading the stored data throws away any edits that were never applied.
        Rewired.ReInput.userDataStore.Load();
        InputManager.ForDefaultLayout = false;
    }


    /// <summary>
    /// Option 0 is always walking, followed by one option per entry of _allSchemes in the same
    /// order, so option k shows _allSchemes[k - 1].
    /// </summary>
    void CreateChoose()
    {
        string operatorColor = " - " + new LocalizationKey("CONTROLS_MACHINE_MODE_OPERATOR").GetLocalized();
        string driverColor = " - " + new LocalizationKey("CONTROLS_MACHINE_MODE_DRIVER").GetLocalized();

        MachineChoose.Options.Clear();
        MachineChoose.Options.Add(new LocalizationKey("OPTIONS_WALKING").GetLocalized());
        foreach (ControlScheme item in _allSchemes)
        {
            string color = string.Empty;
            if (item.IsDriver)
            {
                MachineChoose.Options.Add(item.Title.GetKey());
                color = driverColor;
            }
            else if (item.IsOperator)
            {
                MachineChoose.Options.Add(item.Title.GetKey());
                color = operatorColor;
            }
            else
            {
                MachineChoose.Options.Add(item.Title.GetKey());
            }

            
        }
    }

    /// <summary>
    /// Converts the bar value to a scheme index: value 0 becomes -1 (walking), value 3 becomes 2.
    /// </summary>
    private void MachineChoose_OnValueChanged(MenuNavigationBar btn)
    {
        ShowKeybindingsForMachine(MachineChoose.Value - 1);
    }

    //All keyboards controls loaded
    void LoadAllControls()
    {
        _allSchemes.Clear();
        _allSchemes.Add(Pickup.StaticGetAllControlSchemes(ForPad));
        _allSchemes.Add(Koparka.StaticGetAllControlSchemes(false, !ForPad));
        _allSchemes.Add(Koparka.StaticGetAllControlSchemes(true, !ForPad));
        _allSchemes.Add(Ladowarka.StaticGetAllControlSchemes(ForPad));
        _allSchemes.Add(DumpTruck.StaticGetAllControlSchemesDumpTruck(ForPad));
        _allSchemes.Add(Doozer_D6H.StaticGetAllControlSchemes(ForPad));
        _allSchemes.Add(Doozer_D6H_Drill.StaticGetAllControlSchemes(ForPad));
        _allSchemes.Add(RigidbodyFPSWalker.GoldPanControls(ForPad, false));
        _allSchemes.Add(RigidbodyFPSWalker.GoldPanControls(ForPad, true));
        _allSchemes.Add(FrankensteinExcavator.StaticGetAllControlSchemes(false, !ForPad));
        _allSchemes.Add(FrankensteinExcavator.StaticGetAllControlSchemes(true, !ForPad));
        if (!ForPad)
            _allSchemes.Add(GetDefaultControls(ForPad));


    }
    private void OnEnable()
    {
        // Saves the current bindings so Hide can later restore this state.
        Rewired.ReInput.userDataStore.Save();
        if (Singleton<Player>.IsInstanced())
        {
            MachineController currMachine = Singleton<Player>.Instance.GetControlledMachine();
            if (currMachine == null)
            {
                MachineChoose.Value = 0;
            }
            else
            {
                //User is in a machine and it will show the appropriated controls
                //Search for that machine in the options list
                int i = MachineChoose.Options.FindIndex(d => d.ToString().Contains(currMachine.GetControlScheme().Title.GetLocalized()));
                // The match must be above 0 because option 0 is walking; any other result falls
                // back to walking.
                if (i > 0)
                    MachineChoose.Value = i; //If found
                else
                    MachineChoose.Value = 0; //If not found
            }
        }
        else
        {
            MachineChoose.Value = 0;
        }

        // Paired with the unsubscribe in OnDisable, so the handler only runs while the page is
        // enabled.
        Singleton<InputManager>.Instance.onUsedControllerChange += Instance_onUsedControllerChange;

    }

    /// <summary>
    /// Showing reloads stored bindings and makes the page interactable with the prompt closed;
    /// hiding resets Unity's input axes. In both cases the list is refreshed.
    /// </summary>
    public void Set(bool visible)
    {
        gameObject.SetActive(visible);
        Singleton<CursorManager>.Instance.ShowCursor(visible);
        if (visible)
            LoadOptionsValues();
        else
        {
            UnityEngine.Input.ResetInputAxes();

        }

        if (visible)
        {
            _myCanvasGroup.interactable = true;
            EnterKeyCanvas.SetActive(false);
        }

        MachineChoose_OnValueChanged(null);
    }

    public override void Apply()
    {
        Rewired.ReInput.userDataStore.Save();
        OnKeyDiscard();
        Changed = false;
    }

    /// <summary>
    /// Loads the "Default" layout for the current map on the last used joystick or on keyboard and
    /// mouse id 0, then rebuilds. Nothing is saved here.
    /// </summary>
    public override void BackToDefaults()
    {
        if (ForPad)
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Joystick, InputManager.LastID, _currentMapName, "Default");
        else
        {
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Keyboard, 0, _currentMapName, "Default");
            Rewired.ReInput.players.Players[0].controllers.maps.LoadMap(Rewired.ControllerType.Mouse, 0, _currentMapName, "Default");
        }
        ShowKeybindingsForMachine(MachineChoose.Value - 1);
        OnKeyDiscard();
    }    

    private void LoadOptionsValues()
    {
        Rewired.ReInput.userDataStore.Load();
    }

    void Update()
    {

        // While a row whose name contains "Options Key" has focus, left and right change the
        // scheme and move focus back to the selector.
        if (_myCanvasGroup.interactable)
        {
            GameObject currentGO = EventSystem.current.currentSelectedGameObject;
            if (currentGO)
                if (currentGO.name.Contains("Options Key"))
                {
                    if (InputManager.GetButtonDown("UI_Horizontal"))
                    {
                        MachineChoose.Next(true);
                        SteeringForBtn.Select();
                        SteeringForBtn.OnSelect(null);
                    }
                    else if (InputManager.GetNegativeButtonDown("UI_Horizontal"))
                    {
                        MachineChoose.Prev(true);
                        SteeringForBtn.Select();
                        SteeringForBtn.OnSelect(null);
                    }
                }
        }
    }

    /// <summary>
    /// Index -1 builds the walking scheme with an extra Objective entry; any other index reloads
    /// all schemes and takes that entry. It returns early while the page is inactive.
    /// </summary>
    void ShowKeybindingsForMachine(int i)
    {
        if (!this.isActiveAndEnabled)
            return;

        if (Keybindings != null)
            foreach (var bindings in Keybindings)
            {
                if (bindings)
                    Destroy(bindings.gameObject);
            }

        lastShowedKeybindings = i;
        if (i == -1)
        {
            _currentScheme = RigidbodyFPSWalker.GetControlScheme(true, ForPad);
            Singleton<InputManager>.Instance.CurrentMapName = "Default";
            _currentScheme.AddEntry("CONTROLS_PANEL_SHOW", "Objective");            
        }
        else
        {
            LoadAllControls();
            _currentScheme = _allSchemes[i];
        }

        int cnt = _currentScheme.Entries.Count;
        int nActualKeybindings = 1;
        Keybindings.Clear();
        for (int j = 0; j < cnt; j++)
        {
            // Separator entries (no label or IMAGE_LINE) and entries with an alternative entry get
            // no row.
            if (_currentScheme.Entries[j].Label == null || _currentScheme.Entries[j].Label.GetKey() == "IMAGE_LINE")
                continue;

            if (_currentScheme.Entries[j].SpecialAltEntry != null)
                continue;


            // The counter starts at 1, so the first row uses the NotPair template, the second the
            // Pair one, and so on.
            GameObject o = Instantiate(nActualKeybindings % 2 == 0 ? KeyChoiceTemplatePair.gameObject : KeyChoiceTemplateNotPair.gameObject) as GameObject;
            o.SetActive(true);
            o.transform.SetParent(Content, true);
            o.transform.localScale = Vector3.one;
            Keybindings.Add(o.GetComponent<Button>());
            MyLabels myLabels = o.GetComponent<MyLabels>();
            Singleton<LocaleManager>.Instance.LoadText(myLabels.Name, _currentScheme.Entries[j].Label.GetKey());
                
            if (ForPad)
                myLabels.ButtonIcon.sprite = Singleton<ButtonsManager>.Instance.GetButtonJoy(_currentScheme.Entries[j].JoystickName);
            else
            {
                if (_currentScheme.Entries[j].KeyboardKey != KeyCode.None)
                    myLabels.ButtonIcon.sprite = Singleton<ButtonsManager>.Instance.GetButton(_currentScheme.Entries[j].KeyboardKey);
                else
                    myLabels.ButtonIcon.sprite = Singleton<ButtonsManager>.Instance.GetButtonMouse(_currentScheme.Entries[j].MouseName);
            }

            myLabels.KeyName.text = GetMKName(_currentScheme.Entries[j]);
                

            // Text is shown instead of an icon when no sprite was found or the blank sprite came
            // back.
            if (myLabels.ButtonIcon.sprite == null || myLabels.ButtonIcon.sprite == Singleton<ButtonsManager>.Instance.BlankButton)
            {
                myLabels.KeyName.enabled = true;
                myLabels.ButtonIcon.enabled = false;
            }
            else
            {
                myLabels.KeyName.enabled = false;
                myLabels.ButtonIcon.enabled = true;
            }
            ChangeControl changeControl = o.GetComponent<ChangeControl>();
            changeControl.CheckPad = ForPad;
            changeControl.mapName = _currentScheme.Entries[j].MapName;
            changeControl.IsPositive = _currentScheme.Entries[j].Polet;
            changeControl.actionName = _currentScheme.Entries[j].ActionName;
            // Each new row reports back to this page: OnBClick when it is clicked, OnClickedKey
            // when a key is captured.
            changeControl.OnChanged += OnClickedKey;
            changeControl.OnBClick += OnBClick;

            nActualKeybindings++;



            if (_currentScheme.Entries[j].MapName != "Default")
                _currentMapName = (_currentScheme.Entries[j].MapName);
        }

        // Rows are chained up and down. The first row goes up to the selector; the last goes down
        // to Back on keyboard, or wraps to the selector on a pad.
        for (int j = 0; j < Keybindings.Count; j++)
        {
            Navigation navBackToDefault = Keybindings[j].navigation;
            if (j == 0)
            {
                navBackToDefault.selectOnUp = SteeringForBtn;
                navBackToDefault.selectOnDown = Keybindings[j + 1];
            }
            else if (j == Keybindings.Count - 1)
            {
                navBackToDefault.selectOnUp = Keybindings[j - 1];
                if (InputManager.IsKeyboard())
                {
                    navBackToDefault.selectOnDown = BackBtn;
                }
                else
                {
                    navBackToDefault.selectOnDown = SteeringForBtn;
                }
            }
            else
            {
                navBackToDefault.selectOnUp = Keybindings[j - 1];
                navBackToDefault.selectOnDown = Keybindings[j + 1];
            }

            Keybindings[j].navigation = navBackToDefault;
        }

        Navigation nav = BackBtn.navigation;
        Navigation nav1 = DefaultBtn.navigation;
        Navigation nav2 = ApplyBtn.navigation;

        Navigation navS = SteeringForBtn.navigation;

        // The buttons under the list go up to the last row, and the selector goes down to the
        // first.
        nav.selectOnUp = Keybindings[Keybindings.Count -1];
        nav1.selectOnUp = Keybindings[Keybindings.Count - 1];
        nav2.selectOnUp = Keybindings[Keybindings.Count - 1];
        navS.selectOnDown = Keybindings[0];
        if (InputManager.IsKeyboard())
        {
            navS.selectOnUp = BackBtn;
        }
        else
        {
            navS.selectOnUp = Keybindings[Keybindings.Count - 1];
        }

        BackBtn.navigation = nav;
        DefaultBtn.navigation = nav1;
        ApplyBtn.navigation = nav2;
        SteeringForBtn.navigation = navS;


        // Height follows the row count at 114 units each, e.g. 5 rows leave the counter at 6 and
        // give 570. Vector2.one sets the width to the same value.
        Content.GetComponent<RectTransform>().sizeDelta = Vector2.one * (nActualKeybindings - 1) * 114;
        GetComponentInChildren<MenuScrollAreaScrollManage>().ReInit();
    }

    private void OnBClick(ChangeControl control)
    {
        // A rebind starts only when the page type matches the device in use, e.g. a pad page while
        // a pad is the active input.
        if ((ForPad && !InputManager.IsKeyboard()) || (!ForPad && InputManager.IsKeyboard()))
        {

            if (EventSystem.current.currentSelectedGameObject != null)
                lastSelectedIndex = EventSystem.current.currentSelectedGameObject.transform.GetSiblingIndex();

            _myCanvasGroup.interactable = false;
            EnterKeyCanvas.SetActive(true);

            AcceptKeyActionText.gameObject.SetActive(true);
            // The prompt shows the label of the row with the same action and pole as the clicked
            // control.
            AcceptKeyActionText.text = Keybindings.Find(p => p.GetComponent<ChangeControl>().actionName == control.actionName && p.GetComponent<ChangeControl>().IsPositive == control.IsPositive).
                GetComponent<MyLabels>().Name.text;

            AcceptKeyText.text = string.Empty;

            foreach (var item in Keybindings)
            {
                item.GetComponent<BoldTextButton>().SetDisabled();
            }

            BackBtn.GetComponent<BoldTextButton>().SetDisabled();
            ApplyBtn.GetComponent<BoldTextButton>().SetDisabled();
            DefaultBtn.GetComponent<BoldTextButton>().SetDisabled();
            SteeringForBtn.GetComponent<BoldTextButton>().SetDisabled();
            SteeringForBtn.GetComponentsInChildren<BoldTextButton>()[2].SetDisabled();
            SteeringForBtn.GetComponentsInChildren<BoldTextButton>()[1].SetDisabled();

            GetComponentInChildren<Scrollbar>().interactable = false;

            // Submit and cancel are moved to another action name while capturing; OnClickedKey
            // sets them back to Submit and Cancel.
            eventSystem.submitButton = "a";
            eventSystem.cancelButton = "a";

            // The parent menu manager stays disabled until OnKeyDiscard turns it back on.
            GetComponentInParent<MenuManager>().enabled = false;
        }
    }
    /// <summary>
    /// A null control takes the discard path; either way input names and interactivity are restored
    /// first.
    /// </summary>
    void OnClickedKey(ChangeControl control)
    {
        if (control != null)
        {
            _myCanvasGroup.interactable = true;
            currentChangeControl = control;
            eventSystem.submitButton = "Submit";
            eventSystem.cancelButton = "Cancel";
            OnKeyChanged();
        }
        else
        {
            _myCanvasGroup.interactable = true;
            eventSystem.submitButton = "Submit";
            eventSystem.cancelButton = "Cancel";
            OnKeyDiscard();
        }
    }

    /// <summary>
    /// Changed is set after the rebuild, so the page counts as modified until Apply.
    /// </summary>
    public void OnKeyChanged()
    {
        currentChangeControl.Replace();
        OnKeyDiscard();
        Changed = true;
    }
    /// <summary>
    /// Restores the page after a rebind or cancel: the list is rebuilt, styles are reset, and focus
    /// moves to the selector first, then to the saved row once the frame ends.
    /// </summary>
    public void OnKeyDiscard()
    {

        GetComponentInParent<MenuManager>().enabled = true;
        AcceptKey.SetActive(false);
        EnterKeyCanvas.SetActive(false);
        AcceptKeyActionText.gameObject.SetActive(false);
        ShowKeybindingsForMachine(MachineChoose.Value - 1);


        foreach (var item in Keybindings)
        {
            item.GetComponent<BoldTextButton>().SetNormal();
        }

        BackBtn.GetComponent<BoldTextButton>().SetNormal();
        ApplyBtn.GetComponent<BoldTextButton>().SetNormal();
        DefaultBtn.GetComponent<BoldTextButton>().SetNormal();
        SteeringForBtn.GetComponent<BoldTextButton>().SetNormal();
        SteeringForBtn.GetComponentsInChildren<BoldTextButton>()[2].SetNormal();
        SteeringForBtn.GetComponentsInChildren<BoldTextButton>()[1].SetNormal();

        GetComponentInChildren<Scrollbar>().interactable = true;


        SteeringForBtn.Select();
        SteeringForBtn.OnSelect(null);
        StartCoroutine(SelectKeyGameobject());
    }

    IEnumerator SelectKeyGameobject()
    {
        // Waiting until end of frame lets the destroyed rows go away, so the index points at a
        // rebuilt row. The index is cleared afterwards, so each restore happens only once.
        yield return new WaitForEndOfFrame();
        if (lastSelectedIndex != -1)
        {
            (Content.GetChild(lastSelectedIndex)).GetComponent<Selectable>().Select();
            (Content.GetChild(lastSelectedIndex)).GetComponent<Selectable>().OnSelect(null);
            lastSelectedIndex = -1;
        }
    }

    IEnumerator SelectMachineButton()
    {
        yield return new WaitForEndOfFrame();
        MachineChoose.GetComponent<Button>().Select();
        MachineChoose.GetComponent<Button>().OnSelect(null);
    }


    /// <summary>
    /// Pad pages use the joystick name, keyboard entries with no key use the mouse name, and all
    /// others use the KeyCode name.
    /// </summary>
    string GetMKName(ControlEntry controlEntry)
    {
        if (ForPad)
            return controlEntry.JoystickName;
        if (controlEntry.KeyboardKey == KeyCode.None)
            return controlEntry.MouseName;
        return controlEntry.KeyboardKey.ToString();
    }

    public override void Back(bool escape = false)
    {

        base.Back(escape);
    }



    /// <summary>
    /// The global scheme: four entries under the "Default" map, which is set as the current map
    /// before the entries are added.
    /// </summary>
    public static ControlScheme GetDefaultControls(bool isPad = false)
    {
        ControlScheme result = new ControlScheme(null);
        Singleton<InputManager>.Instance.CurrentMapName = "Default";
        result.AddEntry("CONTROLS_PANEL_SHOW", "Objective");
        result.AddEntry("CONTROLS_QUICK_LOAD", "QuickLoad");
        result.AddEntry("CONTROLS_QUICK_SAVE", "QuickSave");
        result.AddEntry("CONTROLS_TOGGLE_HUD", "ToggleHUD");

        result.Title = "GLOBAL_CONTROLS_MAP";

        return result;
    }
}

/// <summary>
/// References to a row's widgets: Name holds the localized label, while KeyName and ButtonIcon are
/// the text and icon alternatives for the bound input.
/// </summary>
public class MyLabels : MonoBehaviour
{
    public Text Name;
    public Text KeyName;
    public Text ID;
    public Text Time;
    public Image ButtonIcon;
}
