/*
 * Runs the main menu. It expects Buttons in the order Continue, New Game, Time Trial, Garage, and
 * it translates their labels by treating each label's starting text as a locale key. Buttons are
 * enabled or dimmed from saved mission progress, and OnEnable picks the button that keyboard or
 * gamepad focus starts on. Navigation methods only call MenuCameraManager.GoToMenu, which swaps
 * which menu CanvasGroup accepts input; MenuCameraManager then moves the camera, and it reads and
 * clears SkipNextCameraTransition.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : Singleton<MainMenuManager>
{
    public Button[] Buttons;
    private Button ContinueButton, NewGameButton, TimeTrialButton, GarageButton;
    private Text ContinueLabel, TimeTrialLabel, GarageLabel;

    /// <summary>
    /// Both colors share the same RGB values, so a disabled label differs only by its alpha of 0.25
    /// instead of 1.
    /// </summary>
    private Color EnabledButtonLabelColor = new Color(0.9296875f, 0.9296875f, 0.921875f, 1);
    private Color DisabledButtonLabelColor = new Color(0.9296875f, 0.9296875f, 0.921875f, 0.25f);

    //this is for loading save from pause menu, this prevents from
    //playing transition from main menu to missions menu and then go back
    //to game, in fact the screens stay where they are before loading game
    public bool SkipNextCameraTransition { get; set; }

    #region Initialization

    public override void Awake()
    {
        base.Awake();

        Singleton<CursorManager>.Instance.ShowCursor(true);

        ContinueButton = Buttons[0];
        NewGameButton = Buttons[1];
        TimeTrialButton = Buttons[2];
        GarageButton = Buttons[3];

        //localize strings
        foreach (Button btn in Buttons)
        {
            // This runs once and overwrites each label, so the text set in the scene must be a
            // locale key; a second pass would look up the translated text as a key.
            btn.GetComponentInChildren<Text>().text = new LocalizationKey(btn.GetComponentInChildren<Text>().text).GetLocalized();
        }

        ContinueLabel = ContinueButton.GetComponentInChildren<Text>();
        TimeTrialLabel = TimeTrialButton.GetComponentInChildren<Text>();
        GarageLabel = GarageButton.GetComponentInChildren<Text>();

        // Continue and Garage need at least one completed mission in save data, and Time Trial
        // needs every mission completed.
        SetButtonEnabled(ContinueButton, ContinueLabel, MissionManager.IsAnyMissionComplete());
        SetButtonEnabled(TimeTrialButton, TimeTrialLabel, MissionManager.AllMissionsCompleted());
        SetButtonEnabled(GarageButton, GarageLabel, MissionManager.IsAnyMissionComplete());
    }
    #endregion

    public void EnableContinueButton()
    {
        SetButtonEnabled(ContinueButton, ContinueLabel, true);
    }

    private void SetButtonEnabled(Button button, Text label, bool enabled)
    {
        button.interactable = enabled;
        label.color = enabled ? EnabledButtonLabelColor : DisabledButtonLabelColor;
    }

    private void OnEnable()
    {
        // This runs on each enable, including when MenuCameraManager toggles the menu object off
        // and on. It only turns buttons on; StartANewGame turns them off.
        if (MissionManager.IsAnyMissionComplete())
        {
            SetButtonEnabled(ContinueButton, ContinueLabel, true);
            SetButtonEnabled(GarageButton, GarageLabel, true);

            // Select sets the EventSystem selection, and the direct OnSelect call with no event
            // data applies the button's selected state right away.
            ContinueButton.Select();
            ContinueButton.OnSelect(null);

            if (MissionManager.AllMissionsCompleted())
            {
                SetButtonEnabled(TimeTrialButton, TimeTrialLabel, true);
            }
        }
        else
        {
            NewGameButton.Select();
            NewGameButton.OnSelect(null);
        }
    }

    /// <summary>
    /// Selects the button under the pointer
    /// </summary>
    public void OnHover(UnityEngine.EventSystems.BaseEventData ev)
    {
        var pEv = (UnityEngine.EventSystems.PointerEventData) ev;

        // The raycast can hit a child such as the label, which has no Button, and then the parent
        // of the last hovered object is used.
        Button b = pEv.pointerCurrentRaycast.gameObject.GetComponent<Button>();
        if (b == null)
        {
            b = pEv.hovered[pEv.hovered.Count - 1].transform.parent.gameObject.GetComponent<Button>();
        }
        // Moving focus to the hovered button makes mouse hover and keyboard selection show the
        // same highlight.
        b.Select();
        b.OnSelect(ev);
    }

    void Start()
    {
        if (MissionLoadingManager.Instance.AfterMissionComplete)
        {
            // The flag is cleared before the jump, so returning from a completed mission opens the
            // mission menu only once.
            MissionLoadingManager.Instance.AfterMissionComplete = false;
            Continue();
        }

        if (MissionLoadingManager.Instance.ShouldLoadCredits())
        {
            // The camera is placed at the credits pose at once, because MenuCameraManager zeroes
            // the next transition's duration when it sees this flag and then clears it.
            SkipNextCameraTransition = true;
            Credits();
        }
    }

    public void Continue()
    {
        MenuCameraManager.GoToMenu(Singleton<MissionMenuManager>.Instance.gameObject);
    }

    public void NewGame()
    {
        // The main menu is hidden so only the prompt takes input. Cancelling restores the menu,
        // confirming starts over, and with no progress the game starts without asking.
        MenuCameraManager.SetMenuActive(gameObject, false);

        if (MissionManager.IsAnyMissionComplete())
        {
            Singleton<PromptManager>.Instance.ShowPrompt("MENU_NEW_GAME", "MENU_NEW_GAME_CONFIRMATION", delegate
            {
                MenuCameraManager.SetMenuActive(gameObject, false);
                StartANewGame();
            },
            delegate
            {
                MenuCameraManager.SetMenuActive(gameObject, true);
            });
        }
        else { StartANewGame(); }
    }

    private void StartANewGame()
    {
        // Save data is wiped before the mission buttons refresh, so they show the reset progress.
        MissionManager.ResetMissions();
        Singleton<MissionMenuManager>.Instance.RefreshMissionButtons();

        SetButtonEnabled(ContinueButton, ContinueLabel, false);
        SetButtonEnabled(TimeTrialButton, TimeTrialLabel, false);
        SetButtonEnabled(GarageButton, GarageLabel, false);

        // The progress buttons are turned off first, because OnEnable never turns them off when
        // the menu comes back.
        Continue();
    }

    public void TimeTrial()
    {
        MenuCameraManager.GoToMenu(Singleton<TimeTrialMenuManager>.Instance.gameObject);
    }

    public void Garage()
    {
        MenuCameraManager.GoToMenu(Singleton<GarageMenuManager>.Instance.gameObject);
    }

    public void Trophies()
    {
        bool show = true;

        // The achievements overlay opens only when Steam is initialized; otherwise the button does
        // nothing.
        if (!SteamManager.Initialized)
            show = false;

        if (show)
        {
            Steamworks.SteamFriends.ActivateGameOverlay("Achievements");
        }
    }

    public void Options()
    {
        MenuCameraManager.GoToMenu(Singleton<OptionsMenuManager>.Instance.gameObject);
    }

    public void Credits()
    {
        MenuCameraManager.GoToMenu(Singleton<CreditsMenuManager>.Instance.gameObject);
    }

    public void Exit()
    {
        Application.Quit();
    }
}
