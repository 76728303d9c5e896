/*
 * Runs the in-game heads-up display as a singleton that owns several panel objects and calls their
 * Start, Awake and Update methods from its own Unity callbacks. Every frame it refreshes the gold
 * and cash labels, the crosshair, the saving indicator and a smoothed FPS value. Two independent
 * button prompts fade through coroutines, and their last arguments are cached so a controller
 * change can rebuild them with the matching button sprite. A loading indicator stays up while any
 * named source asks for it, and hints are forwarded to the PDA message list.
 */
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using GoldDigger;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using ControllerType = Rewired.ControllerType;
using SaveSystem;

public class HUD : Singleton<HUD>
{
    public bool InMachineOrbit { get; set; }

    [Header("Panels"), SerializeField]
    public ControlsPanel MyControlsPanel;

    [SerializeField]
    public OrbitPanel MyOrbitPanel;

    [SerializeField]
    public RepairPanel MyRepairPanel;

    [SerializeField]
    public MarkerPanel MyMarkerPanel;

    [SerializeField]
    public ToolsPanel MyToolsPanel;

    public JournalPanel MyJournalPanel;

    public WeatherPanel MyWeatherPanel;

    public FuelingPanel FuelingPanel;

    [Header("System"), SerializeField]
    public GameObject CheatsPanel;

    [SerializeField]
    public GameObject Crosshair;

    public Text Rev;

    [Header("Objectives"), SerializeField]
    public GameObject Objective;

    [SerializeField]
    public Text ObjectiveText;

    [SerializeField]
    public GameObject Timer;

    [SerializeField]
    public Text TimerText;

    [SerializeField]
    public GameObject Gold;

    [SerializeField]
    public Text GoldText;

    [SerializeField]
    public Text GoldBarsText;

    [SerializeField]
    public GameObject Cash;

    [SerializeField]
    public Text CashText;

    [Header("Prompt"), SerializeField]
    public CanvasGroup PromptGroup;

    [SerializeField]
    public Image PromptImage;

    [SerializeField]
    public Text PromptText;

    [Header("Prompt2"), SerializeField]
    public CanvasGroup PromptGroup2;

    [SerializeField]
    public Image PromptImage2;

    [SerializeField]
    public Text PromptText2;

    [Header("Hints"), SerializeField]
    public GameObject Hint;

    [SerializeField]
    public Text HintText;

    [SerializeField]
    public GameObject Loading;

    [SerializeField]
    public GameObject Saving;

    [Header("UI Clips"), SerializeField]
    public AudioClip TimerClip;

    /// <summary>
    /// Alpha change per second when a prompt fades in; fading out uses twice this rate, so with
    /// 0.25 a full fade-in takes 4 s and a full fade-out 2 s.
    /// </summary>
    public float FadeSpeed = 0.25f;

    private AudioSource MySource;

    private Coroutine PromptCoroutine;

    public bool InLaptop;

    private Coroutine PromptCoroutine2;

    /// <summary>
    /// Set by UpdateObjective and consumed in OnGUI, which resizes the objective frame once and
    /// clears it.
    /// </summary>
    private bool RefreshObjectiveBorder;

    private Vector3 DefaultRadioPosition = Vector3.zero;

    private bool RefreshRadioTime = false;

    /// <summary>
    /// Last arguments passed to SetPrompt and SetPrompt2, kept even when hiding, so
    /// OnControllerChange can replay each prompt exactly as last set.
    /// </summary>
    private string _PromptActionKey;
    private string _PromptActionKey2;
    private LocalizationKey _PromptText;
    private LocalizationKey _PromptText2;
    private bool _PromptVisible;
    private bool _PromptVisible2;

    private float deltaTime = 0.0f;
    public float FPS;

    /// <summary>
    /// Names of the callers currently asking for the loading indicator; each name is stored at most
    /// once.
    /// </summary>
    private List<string> _loadingSources = new List<string>();

    public override void Awake()
    {
        base.Awake();
        MySource = GetComponent<AudioSource>();
        Hint.SetActive(false);
        // Hides both prompts and resets their cached key and text before anything else calls
        // SetPrompt.
        SetPrompt(false);
        SetPrompt2(false);
        // The panels' lifecycle methods are called by hand here; the journal panel gets Awake, and
        // the repair panel is started later in Start instead.
        MyControlsPanel.Start();
        MyOrbitPanel.Start();
        MyToolsPanel.Start();
        MyJournalPanel.Awake();
        MyWeatherPanel.Start();
    }

    private void Start()
    {
        Objective.SetActive(true);
        Timer.SetActive(false);
        MyRepairPanel.Start();
        if (Rev)
        {
            Rev.text = 6682.ToString();
        }
        // On every switch of input device both prompts are rebuilt so their icons match the new
        // controller.
        Singleton<InputManager>.Instance.onUsedControllerChange += OnControllerChange;
        if (Saving)
            Saving.SetActive(false);

    }

    /// <summary>
    /// Replays the cached prompt state with a fresh sprite from GetSprite; a fade already at its
    /// target ends at once, and one still running continues from the current alpha.
    /// </summary>
    private void OnControllerChange(ControllerType controllerType)
    {
        SetPrompt(_PromptVisible, _PromptActionKey, _PromptText);
        SetPrompt2(_PromptVisible2, _PromptActionKey2, _PromptText2);
    }

    /// <summary>
    /// Runs after every Update of the frame, so the marker panel sees transforms that have already
    /// moved this frame.
    /// </summary>
    private void LateUpdate()
    {
        MyMarkerPanel.Update();
    }

    private void Update()
    {
        // Moves the average 10% of the way toward this frame's time: with an average of 0.020 s
        // and a 0.030 s frame it becomes 0.021 s, giving about 47.6 FPS.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        FPS = (1.0f / deltaTime);
        MyWeatherPanel.Update();
        if (MyControlsPanel.Controls.activeInHierarchy)
        {
            MyControlsPanel.Update();
        }
        MyOrbitPanel.Update();
        MyRepairPanel.Update();
        MyToolsPanel.Update();
        MyJournalPanel.Update();


        Crosshair.SetActive(Player.Instance.GetControlledMachine() == null);

        LocalizationKey goldLocalization = "UI_GOLD";
        // Rebuilt every frame from the game state; with 12 gold the appendix passed is ": 12", and
        // 40 cash gives ": 40$".
        GoldText.text = goldLocalization.GetLocalizedAppend(": " + Singleton<GameStateManager>.Instance.Gold);

        LocalizationKey cashLocalized = "UI_CASH";
        CashText.text = cashLocalized.GetLocalizedAppend(": " + Singleton<GameStateManager>.Instance.Cash + "$");

        // The saving indicator is optional and only follows the save manager's busy state once
        // that singleton exists.
        if(Saving && SaveManager.IsInstanced())
        {
            Saving.SetActive(SaveManager.Instance.CheckIfBusy());
        }
    }

    public void SetMarker(Transform target, Transform distanceMeter = null)
    {
        MyMarkerPanel.SetTarget(target, distanceMeter);
        // Each new target starts with an empty fill.
        SetMarkerFill(0f);
    }

    public void SetMarkerFill(float pct)
    {
        MyMarkerPanel.SetFill(pct);
    }

    /// <summary>
    /// Picks the button icon for an action on the device in use: a joystick is looked up by element
    /// name, otherwise the mouse mapping is tried first and the keyboard mapping, looked up by key
    /// code, is used when no mouse mapping exists.
    /// </summary>
    public Sprite GetSprite(string ActionKey)
    {
        Sprite s = null;
        ActionElementMap actionElementMap;
        ControllerType controllerType = ControllerType.Keyboard;
        if (InputManager.GetDevice() == InputDevice.Joystick)
        {
            actionElementMap = Singleton<InputManager>.Instance.GetActionKey(ActionKey, ControllerType.Joystick);
            controllerType = ControllerType.Joystick;
        }
        else
        {
            actionElementMap = Singleton<InputManager>.Instance.GetActionKey(ActionKey, ControllerType.Mouse);
            controllerType = ControllerType.Mouse;
            if (actionElementMap == null)
            {
                actionElementMap = Singleton<InputManager>.Instance.GetActionKey(ActionKey, ControllerType.Keyboard);
                controllerType = ControllerType.Keyboard;
            }
        }

        KeyCode keycode = 0;
        string name = string.Empty;
        if (actionElementMap != null)
        {
            keycode = actionElementMap.keyCode;
            name = actionElementMap.elementIdentifierName;
        }

        if (controllerType == ControllerType.Keyboard)
        {
            s = Singleton<ButtonsManager>.Instance.GetButton(keycode);
        }
        else if (controllerType == ControllerType.Joystick)
        {
            s = Singleton<ButtonsManager>.Instance.GetButtonJoy(name);
        }
        else if (controllerType == ControllerType.Mouse)
        {
            s = Singleton<ButtonsManager>.Instance.GetButtonMouse(name);
        }

        return s;
    }

    public void SetPrompt(bool visible, string ActionKey = "", LocalizationKey promptText = null)
    {
        // State is cached before the visibility check, so a hidden prompt is also replayed as
        // hidden.
        _PromptActionKey = ActionKey;
        _PromptText = promptText;
        _PromptVisible = visible;

        if(visible)
        {
            PromptImage.sprite = GetSprite(ActionKey);
            // A null text keeps whatever the label showed before.
            if (promptText != null)
            {
                PromptText.text = promptText.GetLocalized();
            }
        }

        // Coroutines can only be started while the object is active, so an inactive HUD snaps the
        // alpha instead; a running fade is stopped first so two fades never fight over the alpha.
        if (gameObject.activeInHierarchy)
        {
            if (PromptCoroutine != null)
                StopCoroutine(PromptCoroutine);
            PromptCoroutine = StartCoroutine(SetPromptAsync(visible));
        }
        else
            PromptGroup.alpha = visible ? 1f : 0f;
    }


    /// <summary>
    /// Same as SetPrompt for the second prompt, with its own cache and coroutine handle so both
    /// prompts fade independently.
    /// </summary>
    public void SetPrompt2(bool visible, string ActionKey = "", LocalizationKey promptText = null)
    {
        _PromptActionKey2 = ActionKey;
        _PromptText2 = promptText;
        _PromptVisible2 = visible;

        if (visible)
        {
            PromptImage2.sprite = GetSprite(ActionKey);
            if (promptText != null)
            {
                PromptText2.text = promptText.GetLocalized();
            }
        }

        if (gameObject.activeInHierarchy)
        {
            if (PromptCoroutine2 != null)
                StopCoroutine(PromptCoroutine2);
            PromptCoroutine2 = StartCoroutine(SetPromptAsync2(visible));
        }
        else
            PromptGroup2.alpha = visible ? 1f : 0f;
    }

    private IEnumerator SetPromptAsync(bool on)
    {
        float pct = PromptGroup.alpha;
        float targetPct = on ? 1f : 0f;
        float directionMult = on ? 1f : -2f;
        // Clamp01 lands exactly on 0 or 1, which lets the inequality end the loop; starting at the
        // target ends the coroutine without changing anything.
        while (pct != targetPct)
        {
            pct = Mathf.Clamp01(pct + (FadeSpeed * directionMult * Time.deltaTime));
            PromptGroup.alpha = pct;
            yield return null;
        }
        PromptCoroutine=null;
    }

    private IEnumerator SetPromptAsync2(bool on)
    {
        float pct = PromptGroup2.alpha;
        float targetPct = on ? 1f : 0f;
        float directionMult = on ? 1f : -2f;
        while (pct != targetPct)
        {
            pct = Mathf.Clamp01(pct + (FadeSpeed * directionMult * Time.deltaTime));
            PromptGroup2.alpha = pct;
            yield return null;
        }
        PromptCoroutine2 = null;
    }

    /// <summary>
    /// A null objective keeps the current text but still asks OnGUI to resize the frame.
    /// </summary>
    public void UpdateObjective(LocalizationKey objective, string appendix = "")
    {
        if (objective != null)
            ObjectiveText.text = objective.GetLocalizedAppend(appendix);
        RefreshObjectiveBorder = true;
    }

    void OnGUI()
    {
        if (RefreshObjectiveBorder)
        {
            // Frame width is the text's width plus 96 with height unchanged: a 200-wide text gives
            // a 296-wide frame.
            Objective.GetComponent<RectTransform>().sizeDelta = new Vector2(96.0f + ObjectiveText.GetComponent<RectTransform>().sizeDelta.x, Objective.GetComponent<RectTransform>().sizeDelta.y);
            RefreshObjectiveBorder = false;
        }
    }

    void OnDisable()
    {
        // Stops the prompt fades, leaving each alpha wherever its fade had reached.
        StopAllCoroutines();
        HideHint();
    }

    /// <summary>
    /// This overload does not touch the Hint object; the hint becomes a blue PDA message, with 5 s
    /// as the default duration.
    /// </summary>
    public void ShowHint(string details, float duration = 5f, string header = "")
    {
        Singleton<PDAManager>.Instance.AddMessage(header, details, PDAMessageView.IconColor.Blue, duration);
    }

    public void ShowHint(string details, string header)
    {
        Singleton<PDAManager>.Instance.AddMessage(header, details, PDAMessageView.IconColor.Blue, 5f);
    }

    public void HideHint()
    {
        Hint.SetActive(false);
    }

    /// <summary>
    /// The indicator stays up while at least one source is registered: after sources A and B show
    /// it, hiding A leaves it up and hiding B clears it. Repeated shows or hides from one source
    /// have no extra effect.
    /// </summary>
    public void ShowLoading(string source, bool visible)
    {
        if (visible && !_loadingSources.Contains(source))
            _loadingSources.Add(source);
        if (!visible && _loadingSources.Contains(source))
            _loadingSources.Remove(source);

        if (Loading)
            Loading.SetActive(_loadingSources.Count>0);
    }

    /// <summary>
    /// Scales the hint's height by the clamped sin(pct·π)·8 over 1/speed seconds; the factor passes
    /// 1 once sin exceeds 1/8, so the hint opens within the first ~4% of the tween, stays full,
    /// closes in the last ~4% and is then hidden.
    /// </summary>
    private IEnumerator DoHintTween(float speed)
    {
        float pct = 0f;
        Vector3 hintScale = Hint.transform.localScale;
        while (pct < 1f)
        {
            pct += speed * Time.deltaTime;
            if (pct >= 1f)
            {
                pct = 1f;
            }
            hintScale.y = Mathf.Clamp01(Mathf.Sin(pct * 3.14159274f) * 8f);
            Hint.transform.localScale = hintScale;
            yield return null;
        }
        HideHint();
    }

    public void ToggleControls()
    {
        MyControlsPanel.ToggleControls();
    }

    public void AddRemoveRepairEntry(JournalPanel.JournalEntry entry,bool add)
    {
        if (add)
        {
            MyJournalPanel.AddEntry(entry);
        }
        else
        {
            MyJournalPanel.RemoveEntry(entry);
        }
    }

    public void UpdateRepairEntry(CheckAndRepair entry)
    {
        // An entry stays in the journal while its object is destroyed, near destruction or out of
        // place, and is removed once none of these holds.
        if (entry.IsDestroyed || entry.IsCloseToDestruction || !entry.IsInPlace)
        {
            MyJournalPanel.AddEntry(entry);
        }
        else
        {
            MyJournalPanel.RemoveEntry(entry);
        }

    }

    public void UpdateEntry(JournalPanel.JournalEntry entry)
    {
        MyJournalPanel.UpdateEntry(entry);
    }

    public void SetFuelProgress(float level)
    {
        FuelingPanel.SetFuelLevel(level);
    }

}
