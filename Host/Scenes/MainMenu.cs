// Builder of Main_Menu_Scene (build index 0), and the menu parts shared with the in-game menu (WorldMenu.cs).
using System.Collections.Generic;
using GoldDigger;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void MainMenu()
        {
            var camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            var es = Obj("EventSystem");
            es.AddComponent<EventSystem>();
            es.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
            Obj("LocaleManager").AddComponent<LocaleManager>();
            Obj("SaveManager").AddComponent<SaveSystem.SaveManager>();
            FeManagers(false);
            var cpm = Obj("CheckpointManager");
            cpm.AddComponent<CheckpointManager>();

            var canvas = Obj("Canvas");
            canvas.AddComponent<Canvas>();
            var intro = Obj("IntroScreen", canvas.transform);
            intro.AddComponent<IntroScreen>().PressKey = Obj("PressKey", intro.transform).AddComponent<Text>();

            var mm = FeMenuManager(canvas.transform, false);
            var root = mm.transform;
            var main = FeMenu<GoldDigger.MainMenu>(root, "MainMenu", null, true);
            var play = FeMenu<MenuPlay>(root, "Play", main);
            var options = FeMenu<MenuObject>(root, "Options", main);
            var credits = FeMenu<MenuCredits>(root, "Credits", main);
            main.OptionsWindow = options; main.CreditsWindow = credits;
            mm.MenuShowedOnStart = main; mm.LastOpenMenu = main;
            play.NewGameScreen = mm.MyMenuLoading = FeLoading(root);
            var exit = FePopUp<MenuPopUpExit>(root, "ExitPopUp", "MENU_EXIT_QUESTION");
            exit.NewGameScreen = mm.MyMenuLoading;
            FeButton(main, "Play", "MENU_BUTTON_PLAY", () => play.Show(true));
            FeButton(main, "Options", "MENU_OPTIONS", main.Options);
            FeButton(main, "Credits", "MENU_CREDITS", main.Credits);
            mm.UpMenuObject.AddRange(new Selectable[] { main.GetComponentsInChildren<Button>(true)[0], main.GetComponentsInChildren<Button>(true)[1], main.GetComponentsInChildren<Button>(true)[2],
                FeButton(main, "Exit", "MENU_EXIT", () => exit.ShowPopUp()) });
            FeButton(play, "NewGame", "MENU_NEW_GAME", play.NewGame);
            FeButton(play, "FreeMode", "MENU_FREE_MODE", play.NewFreeMode);
            FeButton(play, "Back", "MENU_BUTTON_BACK", mm.ClickedBack);
            FeOptions(mm, options);
            credits.MyTextPrefab = Engine.CreatePrefab("CreditsText").AddComponent<Text>();
            credits.TextsParent = Obj("Texts", credits.transform).AddComponent<RectTransform>();
            credits.MyScrollRect = credits.gameObject.AddComponent<ScrollRect>();
            credits.SpeedUpButton = FeButton(credits, "Back", "MENU_BUTTON_BACK", mm.ClickedBack);

            // Start-up screens outside the menu: NDA (long until accepted, then short), RAM check, Steam popup.
            var ndaLong = FeMenu<NDALong>(canvas.transform, "NDALong", null, true);
            FeButton(ndaLong, "Accept", "MENU_NDA_ACCEPT", ndaLong.Accept).onClick.AddListener(() => ndaLong.gameObject.SetActive(false));
            var ndaShort = FeMenu<NDAShort>(canvas.transform, "NDAShort", null, true);
            FeButton(ndaShort, "OK", "MENU_BUTTON_OK", () => ndaShort.gameObject.SetActive(false));
            var ram = Obj("RAMTest", canvas.transform).AddComponent<MenuRAMTest>();
            ram.Body = Obj("Body", ram.transform).AddComponent<Text>();
            ram.DontShowThis = Obj("DontShowThis", ram.transform).AddComponent<Text>();
            ram.MyToggle = Obj("Toggle", ram.transform).AddComponent<Toggle>();
            var steam = Obj("SteamPopUp", canvas.transform).AddComponent<MenuCheckSteamInit>();
            var backdrop = Obj("Backdrop", steam.transform).AddComponent<RectTransform>();
            backdrop.anchorMin = Vector2.zero; backdrop.anchorMax = Vector2.one;
            backdrop.gameObject.AddComponent<Image>();
            steam.OK = FeButton(null, "OK", "OK", steam.RunBySteam, steam.transform);
            FeLabel(steam.transform, "Body", "Please start the game through Steam.");
        }

        // Managers present in both the menu and the world.
        static void FeManagers(bool world)
        {
            var go = Obj(world ? "FrontEndManagers" : "Managers");
            go.AddComponent<InputManager>();
            go.AddComponent<CursorManager>();
            Obj("PauseManager").AddComponent<PauseManager>();
            var music = go.AddComponent<MusicManager>();
            music.SfxGroup = new UnityEngine.Audio.AudioMixerGroup(); music.RadioGroup = new UnityEngine.Audio.AudioMixerGroup();
            music.UIGroup = new UnityEngine.Audio.AudioMixerGroup(); music.VOGroup = new UnityEngine.Audio.AudioMixerGroup();
            var icons = go.AddComponent<ButtonsManager>();
            icons.DefaultButtons = FeSprites("E", "W", "A", "S", "D", "Space", "Escape");
            icons.JoystickButtons = FeSprites("A", "B", "X", "Y", "Start");
            icons.XboxOneSpecial = FeSprites("A", "B", "X", "Y", "Start");
            icons.PS4Special = FeSprites("A", "B", "X", "Y", "Start");
            icons.MouseButtons = FeSprites("Left Mouse Button", "Right Mouse Button");
            icons.BlankButton = FeSprites("Blank")[0];
            go.AddComponent<QualitySettingsLoader>();
            var fps = Obj("FPS").AddComponent<FPS>();
            fps.gameObject.AddComponent<Canvas>();
            fps.FPSText = Obj("Text", fps.transform).AddComponent<Text>();
            fps.FPSText.enabled = false;
            var llm = Obj("LevelLoadingManager").AddComponent<LevelLoadingManager>();
            llm.LoadingScreenGroup = Obj("LoadingScreenGroup", llm.transform).AddComponent<CanvasGroup>();
            llm.FadeGroup = Obj("FadeGroup", llm.transform).AddComponent<CanvasGroup>();
            llm.LoadingProgress = Obj("LoadingProgress", llm.transform).AddComponent<Text>();
        }

        // Blank button pictures, named as ButtonsManager looks them up.
        static Sprite[] FeSprites(params string[] names)
        {
            return System.Array.ConvertAll(names, n => { var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); s.name = n; return s; });
        }

        static MenuManager FeMenuManager(Transform parent, bool inGame)
        {
            var go = Obj("Menu", parent);
            go.AddComponent<CanvasGroup>();
            var mm = go.AddComponent<MenuManager>();
            mm.InGameMenu = inGame; mm.ShowOnAwake = !inGame; mm.StartShowed = inGame;
            mm.Background = Obj("Background", go.transform).AddComponent<CanvasGroup>();
            mm.StartImage = Obj("StartImage", go.transform).AddComponent<Image>();
            FeButton(null, "OK", "OK", mm.OkClicked, mm.StartImage.transform);
            mm.PopUp = FePopUp<MenuPopUp>(go.transform, "PopUp", "MENU_DISCARD_CHANGES");
            mm.DefaultPopup = FePopUp<MenuPopUpBackToDefault>(go.transform, "DefaultPopUp", "MENU_BACK_TO_DEFAULT_QUESTION");
            return mm;
        }

        static T FeMenu<T>(Transform parent, string name, MenuObject prev, bool active = false) where T : MenuObject
        {
            var go = Obj(name, parent);
            go.AddComponent<RectTransform>();
            go.SetActive(active);
            var m = go.AddComponent<T>();
            m.PrevMenuObject = prev;
            return m;
        }

        static T FePopUp<T>(Transform parent, string name, string bodyKey) where T : MenuPopUp
        {
            var p = FeMenu<T>(parent, name, null);
            FeLabel(p.transform, "Body", bodyKey, p);
            FeButton(p, "Yes", "MENU_BUTTON_YES", () => p.HidePopUp(true));
            FeButton(p, "No", "MENU_BUTTON_NO", () => p.HidePopUp(false));
            FeLabel(p.transform, "Title", "MENU_POPUP_TITLE", p);
            return p;
        }

        static Text FeLabel(Transform parent, string name, string key, MenuObject owner = null)
        {
            var t = Obj(name, parent).AddComponent<Text>();
            if (owner != null) owner.TextsInMenu.Add(new MenuObject.TextInMenu { LocaleKey = key, TextObject = t });
            else t.text = key;
            return t;
        }

        // A menu button with its label child "Text", localized by the owning menu (MenuObject.TextsInMenu).
        static Button FeButton(MenuObject owner, string name, string key, UnityAction onClick, Transform parent = null)
        {
            var go = Obj(name, parent ?? owner.transform);
            var b = go.AddComponent<Button>();
            var t = Obj("Text", go.transform).AddComponent<Text>();
            if (owner != null) owner.TextsInMenu.Add(new MenuObject.TextInMenu { LocaleKey = key, TextObject = t });
            else t.text = key;
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        static MenuLoading FeLoading(Transform parent, bool active = false)
        {
            var l = FeMenu<MenuLoading>(parent, "Loading", null, active);
            l.TipsLoc.AddRange(new[] { "TIP_LOADING_1", "TIP_LOADING_2" });
            l.ProTipsLoc.Add("PROTIP_LOADING_1");
            l.TipsSprites.Add(null);
            l.SpriteSeries.Add(new SpriteSeries { Sprites = new List<Sprite> { null } });
            l.Tip = Obj("Tip", l.transform).AddComponent<Text>();
            l.Background = Obj("Background", l.transform).AddComponent<Image>();
            l.Animation = Obj("Animation", l.transform).AddComponent<Image>();
            return l;
        }

        static MenuNavigationBar FeBar(Transform parent, string name, params string[] options)
        {
            var go = Obj(name, parent);
            go.AddComponent<Button>();
            go.AddComponent<BoldTextButton>();
            var bar = go.AddComponent<MenuNavigationBar>();
            bar.Options.AddRange(options);
            bar.CurrentOptionsText = Obj("Value", go.transform).AddComponent<Text>();
            bar.CurrentOptionsText.text = options[0];
            var next = Obj("Next", go.transform); next.AddComponent<Button>(); bar.NextBtn = next.AddComponent<BoldTextButton>();
            var prev = Obj("Prev", go.transform); prev.AddComponent<Button>(); bar.PrevBtn = prev.AddComponent<BoldTextButton>();
            return bar;
        }

        static MenuSlider FeSlider(Transform parent, string name)
        {
            var go = Obj(name, parent);
            go.AddComponent<Button>();
            var s = go.AddComponent<MenuSlider>();
            s.MyButton = go.GetComponent<Button>();
            s.MySlider = Obj("Slider", go.transform).AddComponent<Slider>();
            s.SliderValue1 = Obj("Value1", go.transform).AddComponent<Text>();
            s.SliderValue2 = Obj("Value2", go.transform).AddComponent<Text>();
            return s;
        }

        // Options: graphics, sound, game, controls, keyboard; each with Apply / Defaults / Back.
        static void FeOptions(MenuManager mm, MenuObject options)
        {
            var root = options.transform.parent;
            var gfx = FeMenu<MainMenuGraphicsSimple>(root, "Graphics", options);
            gfx.Quality = FeBar(gfx.transform, "Quality", "OPTIONS_QUALITY_LOW", "OPTIONS_QUALITY_MEDIUM", "OPTIONS_QUALITY_HIGH", "OPTIONS_QUALITY_MAXI", "OPTIONS_QUALITY_CUSTOM");
            gfx.Quality.Localized = true;
            gfx.SSAO = FeBar(gfx.transform, "SSAO", "0", "1");
            gfx.Resolution = FeBar(gfx.transform, "Resolution", "-");
            gfx.FullScreen = FeBar(gfx.transform, "FullScreen", "0", "1");
            gfx.FOV = FeBar(gfx.transform, "FOV", "60", "65", "70", "75");
            gfx.PopUp = FePopUp<MenuPopUpGraphics>(root, "GraphicsPopUp", "MENU_KEEP_RESOLUTION");
            gfx.PopUp.Time = Obj("Time", gfx.PopUp.transform).AddComponent<Text>();
            var adv = FeMenu<MainMenuGraphicsAdvanced>(root, "GraphicsAdvanced", gfx);
            foreach (var f in new[] { "TextureQuality", "LODBias", "ShadowQuality", "ShadowDistance", "AntiAliasing", "AnisotropicFiltering", "Other", "Foliage", "Water", "WindQuality" })
                typeof(MainMenuGraphicsAdvanced).GetField(f).SetValue(adv, FeBar(adv.transform, f, "OPTIONS_QUALITY_LOW", "OPTIONS_QUALITY_MEDIUM", "OPTIONS_QUALITY_HIGH", "OPTIONS_QUALITY_MAXI"));
            foreach (var b in adv.GetComponentsInChildren<MenuNavigationBar>(true)) b.Localized = true;
            adv.PopUp = gfx.PopUp;
            FeButton(gfx, "Advanced", "OPTIONS_ADVANCED", () => adv.Show(true));
            var lang = FeMenu<MainMenuGame>(root, "LanguageMenu", options);
            var sel = Obj("Language", lang.transform).AddComponent<OptionsButtonSlider>();
            sel.ButtonValues.AddRange(new[] { "LANGUAGE_ENGLISH", "LANGUAGE_GERMAN" });
            Obj("Slider", sel.transform).AddComponent<Slider>();
            sel.CurrentOptionsInfo = Obj("Value", sel.transform).AddComponent<Text>();
            sel.gameObject.AddComponent<Button>().onClick.AddListener(sel.OnClick);
            lang.Language = sel;
            var sound = FeMenu<MenuSound>(root, "Sound", options);
            sound.MasterVolume = FeSlider(sound.transform, "Master");
            sound.RadioVolume = FeSlider(sound.transform, "Music");
            sound.SFXVolume = FeSlider(sound.transform, "SFX");
            sound.DialogueVolume = FeSlider(sound.transform, "Dialogue");
            var game = FeMenu<MenuGameplay>(root, "Game", options);
            game.Lang = FeBar(game.transform, "Language", "English", "Deutsch");
            game.HeadBlob = FeBar(game.transform, "HeadBob", "0", "1");
            game.Autosave = FeBar(game.transform, "Autosave", "0", "6", "12", "18", "24");
            game.OnePromo = FeBar(game.transform, "OnePromo", "0", "1");
            game.ShowFPS = FeBar(game.transform, "ShowFPS", "0", "1");
            game.Units = FeBar(game.transform, "Units", "OPTIONS_UNITS_METRIC", "OPTIONS_UNITS_IMPERIAL");
            game.Units.Localized = true;
            var ctl = FeMenu<MenuControls>(root, "Controls", options);
            ctl.InvertX = FeBar(ctl.transform, "InvertX", "0", "1");
            ctl.InvertY = FeBar(ctl.transform, "InvertY", "0", "1");
            ctl.WalkRun = FeBar(ctl.transform, "WalkRun", "0", "1");
            ctl.MouseSensivity = FeSlider(ctl.transform, "MouseSensivity");
            ctl.PadSensivity = FeSlider(ctl.transform, "PadSensivity");
            ctl.PadControls = FeButton(ctl, "PadControls", "OPTIONS_PAD_CONTROLS", null);
            ctl.PadControls.gameObject.AddComponent<BoldTextButton>();
            var pad = FePad(root, ctl);
            ctl.PadControls.onClick.AddListener(() => pad.Show(true));
            var keys = FeKeyboard(root, options);
            FeButton(options, "GraphicsButton", "OPTIONS_GRAPHICS", () => gfx.Show(true));
            FeButton(options, "SoundButton", "OPTIONS_SOUND", () => sound.Show(true));
            FeButton(options, "GameButton", "OPTIONS_GAME", () => game.Show(true));
            FeButton(options, "ControlsButton", "OPTIONS_CONTROLS", () => ctl.Show(true));
            FeButton(options, "KeyboardButton", "OPTIONS_KEYBOARD", () => keys.Show(true));
            FeButton(options, "LanguageButton", "OPTIONS_LANGUAGE", () => lang.Show(true));
            FeButton(options, "Back", "MENU_BUTTON_BACK", mm.ClickedBack);
            FeButton(lang, "Back", "MENU_BUTTON_BACK", mm.ClickedBack);
            foreach (var m in new MenuObject[] { gfx, adv, sound, game, ctl, pad })
            {
                FeButton(m, "Apply", "MENU_BUTTON_APPLY", mm.ClickedApply);
                FeButton(m, "Default", "MENU_BUTTON_DEFAULT", mm.ClickedDefault);
                FeButton(m, "Back", "MENU_BUTTON_BACK", mm.ClickedBack);
            }
        }

        // Pad layouts per input map (PadControl) with the pictures of the pads (PadButtonsInfo).
        static PadControl FePad(Transform root, MenuObject ctl)
        {
            var pad = FeMenu<PadControl>(root, "PadControl", ctl);
            pad.PadControll = ctl;
            var bars = new[] { "Walk", "Walk", "Pickup", "PickupRide", "Excavator", "ShovelRide", "ExcavatorDig", "ShovelDig", "Panning", "Panning", "Loader", "LoaderRide",
                "Picking", "Picking", "Dozer", "DozerRide", "Moxy", "MoxyRide", "Drill", "DozerDrillRide", "FrankDrive", "FrankensteinRide", "FrankDig", "FrankensteinDig" };
            for (int i = 0; i < bars.Length; i += 2) typeof(PadControl).GetField(bars[i]).SetValue(pad, FeBar(pad.transform, bars[i + 1], "Default", "A", "B"));
            foreach (var f in new[] { "XboxPad", "PS4Pad", "XboxOne", "SteamPad" })
            {
                var info = Obj(f, pad.transform).AddComponent<PadButtonsInfo>();
                foreach (var b in new[] { "A", "B", "X", "Y", "Start", "Back" })
                    info.PadButtons.Add(new PadButtonsInfo.PadButton { ButtonName = new List<string> { b }, ActionName = Obj(b, info.transform).AddComponent<Text>() });
                typeof(PadControl).GetField(f).SetValue(pad, info);
            }
            return pad;
        }

        // Controls rebinding (KeyboardMenuManager): key rows are clones of the templates, one per control entry.
        static KeyboardMenuManager FeKeyboard(Transform root, MenuObject options)
        {
            var k = FeMenu<KeyboardMenuManager>(root, "Keyboard", options);
            k.gameObject.AddComponent<CanvasGroup>();
            k.EnterKeyCanvas = Obj("EnterKey", k.transform);
            k.AcceptKey = Obj("AcceptKey", k.transform);
            k.AcceptKeyActionText = Obj("AcceptKeyAction", k.transform).AddComponent<Text>();
            k.AcceptKeyText = Obj("AcceptKeyText", k.transform).AddComponent<Text>();
            k.MachineChoose = FeBar(k.transform, "SteeringFor", "OPTIONS_WALKING");
            k.SteeringForBtn = k.MachineChoose.GetComponent<Button>();
            var area = Obj("ScrollArea", k.transform);
            area.AddComponent<ScrollRect>();
            area.AddComponent<MenuScrollAreaScrollManage>();
            Obj("Scrollbar", area.transform).AddComponent<Scrollbar>();
            k.Content = Obj("Content", area.transform).AddComponent<RectTransform>();
            k.KeyChoiceTemplatePair = FeKeyRow("Options Key Pair");
            k.KeyChoiceTemplateNotPair = FeKeyRow("Options Key");
            var mm = root.GetComponent<MenuManager>();
            k.ApplyBtn = FeButton(k, "Apply", "MENU_BUTTON_APPLY", mm.ClickedApply);
            k.DefaultBtn = FeButton(k, "Default", "MENU_BUTTON_DEFAULT", mm.ClickedDefault);
            k.BackBtn = FeButton(k, "Back", "MENU_BUTTON_BACK", mm.ClickedBack);
            foreach (var b in new[] { k.ApplyBtn, k.DefaultBtn, k.BackBtn }) b.gameObject.AddComponent<BoldTextButton>();
            return k;
        }

        static Button FeKeyRow(string name)
        {
            var go = Engine.CreatePrefab(name);
            var b = go.AddComponent<Button>();
            go.AddComponent<BoldTextButton>();
            go.AddComponent<ChangeControl>();
            var l = go.AddComponent<MyLabels>();
            l.Name = Obj("Name", go.transform).AddComponent<Text>();
            l.KeyName = Obj("KeyName", go.transform).AddComponent<Text>();
            l.ButtonIcon = Obj("Icon", go.transform).AddComponent<Image>();
            return b;
        }
    }
}
