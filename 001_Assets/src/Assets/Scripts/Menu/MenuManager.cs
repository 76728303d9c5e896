/*
 * Singleton that runs the menu canvas both as the main menu and, when InGameMenu is set, as the
 * pause menu. Awake gathers every child MenuObject and MenuPopUp and makes sure the main camera
 * has a Blur effect. In game, Awake also calls OkClicked, which dismisses the start image. Show
 * opens the pages and, in game, starts ShowBlur, which pauses the game and fades the canvas in
 * while the HUD and two FMOD VCAs fade out. Close starts HideBlur, which reverses this and ends in
 * DisableMenu deactivating the object. Update maps the Pause, Cancel, Apply, Default, Submit and
 * trigger buttons onto these actions and onto LastOpenMenu, which this class reads but does not
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;
using FMODUnity;

namespace GoldDigger
{
    public class MenuManager : Singleton<MenuManager>
    {
        /// <summary>
        /// Root panels of the pause view. Awake removes Menu and MenuMap from MenuObjects, so
        /// HideAll and UpdateTransitions see only the sub-pages.
        /// </summary>
        public MenuObject Menu;
        public MenuObject MenuMap;

        /// <summary>
        /// Page that receives Cancel, Apply, Default and Submit handling in Update and is checked
        /// for unapplied changes in BackToGame; nearly all of these uses assume it is not null.
        /// </summary>
        public MenuObject LastOpenMenu;

        /// <summary>
        /// Button that the trigger shortcuts step from; DisableMenu clears it.
        /// </summary>
        public BoldTextButtonMainMenu LastHighlightButton;

        public CanvasGroup Background;
        public List<MenuObject> MenuObjects;

        /// <summary>
        /// Selectables whose up and down navigation UpdateTransitions rewires into the first open
        /// page.
        /// </summary>
        public List<Selectable> UpMenuObject;

        public MenuObject MenuShowedOnStart;

        public MenuObject MapMenuOnStart;

        public MenuPopUp PopUp;
        public bool InGameMenu;
        public GameObject Models3D;

        /// <summary>
        /// Top-level pages: pressing Back on one of them while the canvas is fully visible closes
        /// the menu.
        /// </summary>
        public List<MenuObject> FristMenus;
        public List<MenuPopUp> PopUps = new List<MenuPopUp>();

        public bool IsShowed;
        /// <summary>
        /// Real-time stamp written by both Show and DisableMenu.
        /// </summary>
        public float LastCloseTime;

        /// <summary>
        /// Fade rate in alpha units per real second, so at 2 a full fade takes about 0.5 s; it is
        /// also passed to SetGamePaused.
        /// </summary>
        public float ShowSpeed = 2f;

        /// <summary>
        /// When true, Awake calls Show(false) even in scenes whose name doesn't contain Menu.
        /// </summary>
        public bool ShowOnAwake = true;

        /// <summary>
        /// True while the in-game start image is waiting. OkClicked clears it, and Update polls
        /// player 0's Submit only while it is set.
        /// </summary>
        public bool StartShowed = true;

        public UnityStandardAssets.ImageEffects.Blur Blur;
        public CanvasGroup MyCanvasGroup;

        public bool IsInMap;

        public Image StartImage;

        public MenuPopUpBackToDefault DefaultPopup;

        public MenuPopUp DeletePopUp;
        public MenuPopUp LoadPopup;
        public MenuPopUp SavePopup;

        public MenuPopUp WrongDlcPopup;

        public MenuLoading MyMenuLoading;

        /// <summary>
        /// The main menu caps rendering at 120 fps. In game, -1 restores the platform default,
        /// which OnDestroy also does.
        /// </summary>
        public override void Awake()
        {
            if (!InGameMenu)
            {
                Application.targetFrameRate = 120;
            }
            else
            {
                Application.targetFrameRate = -1;
            }
            base.Awake();
            // Includes inactive children (argument true). The results are appended to whatever the
            // Inspector already assigned.
            MenuObjects.AddRange(GetComponentsInChildren<MenuObject>(true));
            PopUps.AddRange(GetComponentsInChildren<MenuPopUp>(true));

            MenuObjects.Remove(Menu);
            MenuObjects.Remove(MenuMap);

            // Requires a main camera. A Blur added here starts disabled with spread 0.3, while an
            // existing Blur keeps its own settings.
            Blur = Camera.main.gameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
            if (Blur == null)
            {
                Camera.main.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Blur>();
                Blur = Camera.main.gameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
                Blur.blurSpread = 0.3f;
                Blur.enabled = false;
            }

            MyCanvasGroup = GetComponent<CanvasGroup>();
            // The menu shows on awake in any scene whose name contains Menu, or in any scene when
            // ShowOnAwake is set. Otherwise the canvas starts invisible and ignores input.
            if (SceneManager.GetActiveScene().name.LastIndexOf("Menu") != -1 || ShowOnAwake)
            {
                Show(false);
            }
            else
            {
                MyCanvasGroup.alpha = 0;
                MyCanvasGroup.interactable = false;
            }
            // In game, the canvas is forced visible with blur and the start image, both root
            // panels are hidden, and all input is blocked. OkClicked then unblocks input and
            // starts HideBlur, which fades down from alpha 1.
            if (InGameMenu)
            {
                Blur.enabled = true;
                Blur.iterations = 4;
                MyCanvasGroup.alpha = 1;
                MyCanvasGroup.interactable = true;
                StartImage.enabled = true;
                Menu.gameObject.SetActive(false);
                MenuMap.gameObject.SetActive(false);

                CursorManager.Instance.SetCursorMenu(true);
                InputManager.UpdatePlayerState();
                InputManager.SetAllInputBlocked(true);

                // OnSelect(null) is called together with Select so the button takes its selected
                // state at once; Update and ClickedBack use the same pair.
                StartImage.GetComponentInChildren<Button>(true).Select();
                StartImage.GetComponentInChildren<Button>(true).OnSelect(null);
                OkClicked();
            }
            else
            {
                CursorManager.Instance.SetCursorMenu(true);
                InputManager.UpdatePlayerState();
            }
        }

        void OnDestroy()
        {
            Application.targetFrameRate = -1;
        }

        /// <summary>
        /// Both SaveGame and LoadGame return through BackToGame, so unapplied changes on
        /// LastOpenMenu trigger the prompt first.
        /// </summary>
        public void SaveGame()
        {
            SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance.QuickSave();
            BackToGame();
        }
        public void LoadGame()
        {
            (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).RequestLoad();
            BackToGame();
        }

        /// <summary>
        /// The cursor is put into menu mode and the object reactivated before any page is shown. In
        /// game, showMap chooses which root panel is visible. In the main menu only
        /// MenuShowedOnStart opens, with no blur or pause.
        /// </summary>
        public void Show(bool showMap = false)
        {
            CursorManager.Instance.SetCursorMenu(true);
            InputManager.UpdatePlayerState();
            gameObject.SetActive(true);
            IsInMap = showMap;
            IsShowed = true;
            if (InGameMenu)
            {
                StartCoroutine(ShowBlur());
                if (showMap)
                {
                    Menu.Hide();
                    MenuMap.Show(true);
                    MapMenuOnStart.Show(true);
                }
                else
                {
                    Menu.Show(true);
                    MenuShowedOnStart.Show(false);
                    MenuMap.Hide();
                }
            }
            else
            {
                MenuShowedOnStart.Show(true);
            }
            LastCloseTime = Time.realtimeSinceStartup;
        }
        /// <summary>
        /// Acts only in game: input to the canvas stops at once, and HideBlur handles the fade and
        /// the final DisableMenu.
        /// </summary>
        public void Close()
        {
            if (InGameMenu)
            {
                MyCanvasGroup.interactable = false;
                StartCoroutine(HideBlur());
            }
        }

        void DisableMenu()
        {
            if (InGameMenu)
            {
                LastHighlightButton = null;
                gameObject.SetActive(false);
                IsShowed = false;
                LastCloseTime = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Runs every frame, including while the menu is fading or hidden inside an active object.
        /// </summary>
        void Update()
        {
            if (InGameMenu)
            {
                // Pause always returns to the game; JournalMenu does so only while the map view is
                // open.
                if (InputManager.GetButtonUp("Pause") || (IsInMap && InputManager.GetButtonUp("JournalMenu")))
                {
                    BackToGame();
                }
            }

            if (InputManager.GetButtonUp("Cancel"))
            {
                ClickedBack();
            }
            // Apply and Default shortcuts work only on sub-pages, meaning those with a
            // PrevMenuObject, that are not popups.
            if (InputManager.GetButtonUp("Apply") && LastOpenMenu.PrevMenuObject != null && LastOpenMenu.GetComponent<MenuPopUp>() == null)
            {
                ClickedApply();
            }
            if (InputManager.GetButtonUp("Default") && LastOpenMenu.PrevMenuObject != null && LastOpenMenu.GetComponent<MenuPopUp>() == null)
            {
                ClickedDefault();
            }
            // A popup closes with Submit only once more than 0.1 s of real time has passed since
            // its ShowTime.
            if (InputManager.GetButtonUp("Submit") && LastOpenMenu.GetComponent<MenuPopUp>() != null && LastOpenMenu.GetComponent<MenuPopUp>().ShowTime < Time.realtimeSinceStartup - 0.1f)
            {
                LastOpenMenu.GetComponent<MenuPopUp>().HidePopUp(true);
            }
            // The triggers move the highlight right or left along the button's explicit
            // navigation, but only while no popup is active. LastHighlightButton then follows the
            // new button and becomes null if that button lacks BoldTextButtonMainMenu.
            if (PopUps.Find(p => p.gameObject.activeSelf) == null)
            {
                if (InputManager.GetButtonUp("UI_RIGHT_TRIGGER") && LastHighlightButton.GetComponent<Button>().navigation.selectOnRight != null)
                {
                    var s = LastHighlightButton.GetComponent<Button>().navigation.selectOnRight;
                    s.Select();
                    s.OnSelect(null);
                    LastHighlightButton = s.GetComponent<BoldTextButtonMainMenu>();
                }
                else if (InputManager.GetButtonUp("UI_LEFT_TRIGGER"))
                {
                    if (LastHighlightButton.GetComponent<Button>().navigation.selectOnLeft != null)
                    {
                        var s = LastHighlightButton.GetComponent<Button>().navigation.selectOnLeft;
                        s.Select();
                        s.OnSelect(null);
                        LastHighlightButton = s.GetComponent<BoldTextButtonMainMenu>();
                    }
                }
            }
            // Reads Rewired player 0 directly rather than going through InputManager.
            if (StartShowed && InGameMenu)
            {
                if (ReInput.players.Players[0].GetButtonUp("Submit"))
                {
                    OkClicked();
                }
            }
        }
        /// <summary>
        /// On a top-level page with the canvas fully faded in, Back starts Close. Separately, a
        /// page with a PrevMenuObject steps back. Otherwise, the last highlighted button is
        /// selected again.
        /// </summary>
        public void ClickedBack()
        {
            if (FristMenus.Find(p => p == LastOpenMenu) && MyCanvasGroup.alpha >= 1)
            {
                Close();
            }
            if (LastOpenMenu != null && LastOpenMenu.PrevMenuObject != null)
            {
                LastOpenMenu.Back(true);
            }
            else if (LastHighlightButton)
            {
                LastHighlightButton.GetComponent<Button>().Select();
                LastHighlightButton.GetComponent<Button>().OnSelect(null);
            }
        }
        public void ClickedApply()
        {
            LastOpenMenu.Apply();
        }
        /// <summary>
        /// Load and save pages are recognised by GameObject name, and on them Default offers
        /// deletion instead of a reset, so renaming those objects changes this behaviour.
        /// </summary>
        public void ClickedDefault()
        {
            if (LastOpenMenu.name == "Load" || LastOpenMenu.name == "LoadMenu" || LastOpenMenu.name == "SaveMenu")
            {
                if (DeletePopUp)
                    DeletePopUp.ShowPopUp();
            }
            else
            {
                DefaultPopup.ShowPopUp();
            }
        }

        /// <summary>
        /// With unapplied changes, the shared PopUp is shown and the menu closes only if it reports
        /// exit as true. BackToGamePopClose unsubscribes itself, so each prompt triggers the
        /// handler once.
        /// </summary>
        public void BackToGame()
        {
            if (LastOpenMenu.Changed)
            {
                MenuManager.Instance.PopUp.ShowPopUp();
                MenuManager.Instance.PopUp.OnHidePopUp += BackToGamePopClose;
            }
            else
            {
                Close();
            }
        }


        public void BackToGamePopClose(bool exit)
        {
            MenuManager.Instance.PopUp.OnHidePopUp -= BackToGamePopClose;
            if (exit)
            {
                Close();
            }
        }
        public void SetBackgroundVisible(bool visible)
        {
            if (visible)
            {
                Background.alpha = 1;
                Background.blocksRaycasts = true;
            }
            else
            {
                Background.alpha = 0;
                Background.blocksRaycasts = false;
            }
        }

        public void HideAll()
        {
            foreach (var T in MenuObjects)
            {
                if (T.IsOpen)
                {
                    T.Hide();
                }
            }
        }


        /// <summary>
        /// Takes the first open page in MenuObjects order and links every UpMenuObject so that up
        /// goes to that page's last active Selectable and down to its first. At least one page must
        /// be open and contain an active Selectable.
        /// </summary>
        public void UpdateTransitions()
        {
            MenuObject last = null;
            foreach (MenuObject obj in MenuObjects)
            {
                if (obj.IsOpen)
                {
                    last = obj;
                    break;
                }
            }
            Selectable[] sels = last.gameObject.GetComponentsInChildren<Selectable>();

            foreach (Selectable sel in UpMenuObject)
            {
                Navigation nav = sel.navigation;
                nav.selectOnUp = sels[sels.Length - 1];
                nav.selectOnDown = sels[0];
                sel.navigation = nav;
            }
        }

        /// <summary>
        /// Pauses first, then raises alpha by unscaledDeltaTime × ShowSpeed each frame, so the fade
        /// still runs while time is paused. Each frame, blur iterations follow alpha × 10 rounded
        /// (alpha 0.46 gives 5), the HUD gets 1 − alpha, and each VCA whose key is stored gets
        /// volume × master × (1 − alpha), reaching silence at full menu. Interaction is enabled
        /// only after the loop and a second SetGamePaused call.
        /// </summary>
        public IEnumerator ShowBlur()
        {
            PauseManager.Instance.SetGamePaused(true, "MenuManager", ShowSpeed);
            yield return null;
            var data = SaveSystem.SaveManager.GetSettingsData();
            Blur.enabled = true;
            yield return new WaitForEndOfFrame();
            while (MyCanvasGroup.alpha < 1)
            {
                yield return new WaitForEndOfFrame();
                MyCanvasGroup.alpha += Time.unscaledDeltaTime * ShowSpeed;
                Blur.iterations = Mathf.RoundToInt(MyCanvasGroup.alpha * 10);
                if (HUD.IsInstanced())
                    HUD.Instance.GetComponent<CanvasGroup>().alpha = 1 - MyCanvasGroup.alpha;
                if (data.HasKey("OPTIONS_VOLUME_SFX"))
                {
                    RuntimeManager.GetVCA("vca:/Machines").setVolume(data.GetFloat("OPTIONS_VOLUME_SFX") * data.GetFloat("OPTIONS_VOLUME_MASTER") * (1 - MyCanvasGroup.alpha));
                }
                if (data.HasKey("OPTIONS_VOLUME_VO"))
                {
                    RuntimeManager.GetVCA("vca:/Enviro").setVolume(data.GetFloat("OPTIONS_VOLUME_VO") * data.GetFloat("OPTIONS_VOLUME_MASTER") * (1 - MyCanvasGroup.alpha));
                }
            }
            PauseManager.Instance.SetGamePaused(true, "MenuManager");
            MyCanvasGroup.interactable = true;
        }
        /// <summary>
        /// Releases the cursor at once and unpauses before fading. The loop then lowers alpha with
        /// the same per-frame arithmetic as ShowBlur, so the HUD and VCAs rise back as the canvas
        /// fades. It ends by reselecting LastOpenMenu, hiding the start image and blur, and calling
        /// DisableMenu.
        /// </summary>
        public IEnumerator HideBlur()
        {
            CursorManager.Instance.SetCursorMenu(false);
            InputManager.UpdatePlayerState();
            yield return null;

            var data = SaveSystem.SaveManager.GetSettingsData();
            if (data.HasKey("OPTIONS_VOLUME_SFX"))
            {
                RuntimeManager.GetVCA("vca:/Machines").setVolume(data.GetFloat("OPTIONS_VOLUME_SFX") * data.GetFloat("OPTIONS_VOLUME_MASTER") * (MyCanvasGroup.alpha));
            }
            if (data.HasKey("OPTIONS_VOLUME_VO"))
            {
                RuntimeManager.GetVCA("vca:/Enviro").setVolume(data.GetFloat("OPTIONS_VOLUME_VO") * data.GetFloat("OPTIONS_VOLUME_MASTER") * (MyCanvasGroup.alpha));
            }
            yield return new WaitForEndOfFrame();
            PauseManager.Instance.SetGamePaused(false, "MenuManager", ShowSpeed);
            while (MyCanvasGroup.alpha > 0)
            {
                yield return new WaitForEndOfFrame();
                MyCanvasGroup.alpha -= Time.unscaledDeltaTime * ShowSpeed;
                Blur.iterations = Mathf.RoundToInt(MyCanvasGroup.alpha * 10);
                if (HUD.IsInstanced())
                    HUD.Instance.GetComponent<CanvasGroup>().alpha = 1 - MyCanvasGroup.alpha;
                if (data.HasKey("OPTIONS_VOLUME_SFX"))
                {
                    RuntimeManager.GetVCA("vca:/Machines").setVolume(data.GetFloat("OPTIONS_VOLUME_SFX") * data.GetFloat("OPTIONS_VOLUME_MASTER") * (1 - MyCanvasGroup.alpha));
                }
                if (data.HasKey("OPTIONS_VOLUME_VO"))
                {
                    RuntimeManager.GetVCA("vca:/Enviro").setVolume(data.GetFloat("OPTIONS_VOLUME_VO") * data.GetFloat("OPTIONS_VOLUME_MASTER") * (1 - MyCanvasGroup.alpha));
                }
            }
            PauseManager.Instance.SetGamePaused(false, "MenuManager");
            if (LastOpenMenu != null)
            {
                LastOpenMenu.OnSelect();
            }
            StartImage.enabled = false;
            Blur.enabled = false;
            DisableMenu();
        }

        /// <summary>
        /// Each of ShowMap, ShowDigTube and ShowJournal finds its page among the children,
        /// including inactive ones, and calls Show(true) on it.
        /// </summary>
        public void ShowMap()
        {
            GetComponentInChildren<MapMenu>(true).Show(true);
        }
        public void ShowDigTube()
        {
            GetComponentInChildren<Notebook>(true).Show(true);
        }
        public void ShowJournal()
        {
            GetComponentInChildren<MenuDiary2>(true).Show(true);
        }

        /// <summary>
        /// Takes effect once, in game only: it clears StartShowed, starts HideBlur, removes the
        /// start image, unblocks input and releases the cursor.
        /// </summary>
        public void OkClicked()
        {
            if (StartShowed)
            {
                if (InGameMenu)
                {
                    StartShowed = false;

                    StartCoroutine(HideBlur());

                    StartImage.gameObject.SetActive(false);

                    InputManager.UpdatePlayerState();
                    InputManager.SetAllInputBlocked(false);

                    CursorManager.Instance.SetCursorMenu(false);
                }
            }
        }

        /// <summary>
        /// Application.Quit has no effect inside the Unity Editor.
        /// </summary>
        public void ForceExit()
        {
            Application.Quit();
        }
    }
}
