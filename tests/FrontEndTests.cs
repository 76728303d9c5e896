using System.IO;
using GoldDigger;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class FrontEndTests : System.IDisposable
    {
        // The settings cache is static: the next test reads its own folder (not this test's language, etc.).
        public void Dispose() { ForgetSettings(); }

        static void ForgetSettings()
        {
            typeof(SaveSystem.SaveManager).GetField("DataLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }

        // Start, past the intro and the NDA, on the main menu.
        static GameHost Menu(out string dir)
        {
            dir = TestData.NewFolder();
            var host = Restart(dir);
            CloseSteamPopUp();
            host.Run("key Space");
            host.Run("click Accept");
            return host;
        }

        // No Steam client runs: the licence popup stands over the menu (its OK quits); the test closes it to drive the menu behind.
        public static void CloseSteamPopUp() { GameHost.FindPath("SteamPopUp").SetActive(false); }

        // A new start of the game: SaveSystem.SaveManager keeps the settings file in a static cache, loaded once per run.
        static GameHost Restart(string dir)
        {
            ForgetSettings();
            var host = new GameHost(dir);
            host.Start();
            return host;
        }

        static string Settings(string dir) { return File.ReadAllText(Path.Combine(dir, "Saves", "SettingsData.sav")); }

        // The pad/keyboard "Pause" action (the host's `action Pause` reads as KeyCode.Pause).
        static void Pause(GameHost host) { Rewired.InputState.Press("Pause"); host.Run("frames 1"); Rewired.InputState.Release("Pause"); host.Run("frames 60"); }

        [Fact]
        public void IntroScreenShowsLocalizedPromptAndHidesOnAnyKey()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start();
            Assert.Contains("\"PRESS ANY KEY\"", host.Run("show IntroScreen/PressKey Text.text"));
            host.Run("key Space");
            Assert.Contains("inactive", host.Run("show IntroScreen"));
        }

        [Fact]
        public void StartShowsLongNdaOnceMainMenuAndSteamPopup()
        {
            var dir = TestData.NewFolder();
            var host = Restart(dir);
            Assert.Contains("NDALong: active", host.Run("show NDALong"));
            Assert.Contains("SteamPopUp: active", host.Run("show SteamPopUp"));
            Assert.Contains("\"Play | Options | Credits | Exit\"", host.Run("show MainMenu"));
            Assert.Contains("covered by SteamPopUp/Backdrop", host.Run("click Accept"));
            CloseSteamPopUp();
            host.Run("click Accept");
            Assert.Contains("NDA_WAS_SHOWED", Settings(dir));
            host = Restart(dir);
            Assert.Contains("NDALong: inactive", host.Run("show NDALong"));
            Assert.Contains("NDAShort: active", host.Run("show NDAShort"));
            Assert.Contains("SteamPopUp: active", host.Run("show SteamPopUp"));
        }

        [Fact]
        public void NewGameLoadsWorldAndClaimThroughLoadingScreen()
        {
            var host = Menu(out _);
            host.Run("click Play");
            host.Run("click New game");
            Assert.Contains("Loading: active", host.Run("show Loading"));
            Assert.True(MissionDemo.ShouldRunDemo);
            host.Run("frames 300");
            Assert.Equal("Build_Stream_Main", SceneManager.GetActiveScene().name);
            Assert.True(SceneManager.GetSceneByName("ALLOTMENT I").isLoaded);
            Assert.Contains("SubSceneNameLoading = null", host.Run("show LevelLoadingManager LevelLoadingManager.SubSceneNameLoading"));
            Assert.Contains("IsOpen = False", host.Run("show LoadingCanvas/Loading MenuLoading.IsOpen"));
            Assert.Contains("Watch the DigTube videos", host.Run("show TogglablePanel"));
        }

        [Fact]
        public void FreeModeLoadsTheClaimWithoutTheDemoMission()
        {
            var host = Menu(out _);
            host.Run("click Play");
            host.Run("click Free mode");
            Assert.DoesNotContain("Exception", host.Run("frames 300"));
            Assert.False(MissionDemo.ShouldRunDemo);
            Assert.True(SceneManager.GetSceneByName("ALLOTMENT I").isLoaded);
            Assert.Contains("MyMission = null", host.Run("show MissionManager MissionManager.MyMission"));
        }

        [Fact]
        public void PauseMenuContinuesAndExitsToMainMenu()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start("Build_Stream_Main");
            foreach (var c in new[] { "frames 120", "key Return", "frames 60", "click Back", "click Continue", "frames 90" }) host.Run(c); // the welcome window, its DigTube page
            Assert.Equal("Walk", InputManager.GetCurrentMap());
            Pause(host);
            Assert.Contains("IsShowed = True", host.Run("show MenuCanvas/Menu MenuManager.IsShowed"));
            Assert.True(PauseManager.IsPaused());
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("UI", InputManager.GetCurrentMap());
            host.Run("click Game/Continue");
            host.Run("frames 60");
            Assert.False(PauseManager.IsPaused());
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Walk", InputManager.GetCurrentMap());
            Pause(host);
            host.Run("click Game/ExitToMenu");
            Assert.Contains("ExitPopUp: active", host.Run("show ExitPopUp"));
            host.Run("click ExitPopUp/Yes");
            host.Run("frames 10");
            Assert.Equal("Main_Menu_Scene", SceneManager.GetActiveScene().name);
            Assert.Contains("MainMenu: active", host.Run("show MainMenu"));
            CloseSteamPopUp();
            host.Run("click Exit");
            host.Run("click ExitPopUp/Yes");
            Assert.True(host.Quit);
        }

        [Fact]
        public void DiaryAndDigTubeInPauseMenuCreditsInMainMenu()
        {
            var host = Menu(out _);
            host.Run("click Credits");
            host.Run("frames 5");
            Assert.Contains("Gold Digger", host.Run("show Credits/Texts"));
            host.Run("click Credits/Back");
            host.Run("click Play");
            host.Run("click New game");
            host.Run("frames 300");
            Assert.Contains("Watch the DigTube videos", host.Run("show TogglablePanel"));
            host.Run("key Return");
            host.Run("frames 60");
            host.Run("click Movie1");
            host.Run("frames 300");
            Assert.Contains("Then shake it under water.", host.Run("show DigTube/Subtitles Text.text"));
            host.Run("click DigTube/Back");
            host.Run("click Game/Continue");
            host.Run("frames 60");
            Pause(host);
            host.Run("click DiaryButton");
            Assert.Contains("Diary: active", host.Run("show Diary"));
        }

        [Fact]
        public void SoundAndGraphicsOptionsAreSavedAndApplied()
        {
            var host = Menu(out var dir);
            host.Run("click Options");
            host.Run("click SoundButton");
            host.Run("slide Sound/Master/Slider 0.5");
            host.Run("slide Sound/SFX/Slider 0.8");
            host.Run("click Sound/Apply");
            Assert.Contains("\"OPTIONS_VOLUME_MASTER\" t=\"System.String\">0.5<", Settings(dir));
            FMODUnity.RuntimeManager.GetVCA("vca:/Machines").getVolume(out float sfx, out _);
            Assert.Equal(0.4f, sfx, 3);
            host.Run("click Sound/Back");
            host.Run("click GraphicsButton");
            host.Run("click Graphics/Quality/Prev");
            host.Run("click Graphics/Resolution/Next");
            var res = host.Run("show Graphics/Resolution/Value Text.text").Split('"')[1].Split('x');
            host.Run("click Graphics/Apply");
            Assert.Contains("GraphicsPopUp: active", host.Run("show GraphicsPopUp"));
            host.Run("click GraphicsPopUp/Yes");
            Assert.Contains("\"OPTIONS_ScreenWidth\" t=\"System.String\">" + res[0] + "<", Settings(dir));
            Assert.Equal(int.Parse(res[0]), Screen.width);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void NewResolutionIsDiscardedWhenNotConfirmedAndControlsGoBackToDefaults()
        {
            var host = Menu(out var dir);
            host.Run("click Options");
            host.Run("click GraphicsButton");
            host.Run("click Graphics/Resolution/Next");
            host.Run("click Graphics/Apply");
            host.Run("wait 11");
            Assert.Contains("GraphicsPopUp: inactive", host.Run("show GraphicsPopUp"));
            Assert.DoesNotContain("OPTIONS_ScreenWidth", Settings(dir));
            host.Run("click Graphics/Back");
            host.Run("click ControlsButton");
            host.Run("click Controls/InvertY/Next");
            host.Run("slide Controls/MouseSensivity/Slider 0.9");
            host.Run("click Controls/Apply");
            Assert.True(InputManager.InvertY);
            Assert.Contains("\"OPTIONS_INVERT_Y\" t=\"System.String\">1<", Settings(dir));
            host.Run("click Controls/Default");
            host.Run("click DefaultPopUp/Yes");
            Assert.False(InputManager.InvertY);
            Assert.Equal(0.5f, InputManager.MouseSensivity);
            Assert.Contains("\"OPTIONS_INVERT_Y\" t=\"System.String\">0<", Settings(dir));
        }

        [Fact]
        public void RebindingAKeyChangesTheWalkMapOverARestartUntilDefaults()
        {
            var host = Menu(out var dir);
            host.Run("click Options");
            host.Run("click KeyboardButton");
            host.Run("frames 2");
            host.Run("click Use");
            Assert.Contains("EnterKey: active", host.Run("show EnterKey"));
            host.Run("key G");
            host.Run("frames 30");
            host.Run("click Keyboard/Apply");
            host = Restart(dir);
            CloseSteamPopUp();
            foreach (var c in new[] { "key Space", "click Options", "click KeyboardButton", "frames 2" }) host.Run(c);
            var walk = Rewired.ReInput.players.Players[0].controllers.maps.GetMap(Rewired.ControllerType.Keyboard, 0, "Walk", "Default");
            Assert.Equal(KeyCode.G, walk.GetFirstElementMapWithAction("Action").keyCode);
            Assert.Contains("| G |", host.Run("show ScrollArea/Content"));
            host.Run("click Keyboard/Default");
            host.Run("click DefaultPopUp/Yes");
            walk = Rewired.ReInput.players.Players[0].controllers.maps.GetMap(Rewired.ControllerType.Keyboard, 0, "Walk", "Default");
            Assert.Equal(KeyCode.E, walk.GetFirstElementMapWithAction("Action").keyCode);
        }

        [Fact]
        public void LanguageFromSettingsWithEnglishFallback()
        {
            var host = Menu(out var dir);
            host.Run("click Options");
            host.Run("click GameButton");
            host.Run("click Game/Language/Next");
            host.Run("click Game/Apply");
            Assert.Contains("Übernehmen | Standard | Zurück", host.Run("show Game"));
            Assert.Contains("\"LANGUAGE_ID\" t=\"System.String\">1<", Settings(dir));
            host = Restart(dir);
            Assert.Contains("BELIEBIGE TASTE", host.Run("show IntroScreen/PressKey Text.text"));
            Assert.Contains("NDAShort/OK/Text Text.text = \"OK\"", host.Run("show NDAShort/OK/Text Text.text"));
        }

        [Fact]
        public void PadInUseHidesCursorKeyboardBringsItBack()
        {
            var host = Menu(out _);
            Assert.True(Cursor.visible);
            host.Run("pad connect Xbox One Controller");
            host.Run("pad Y 1"); // (A would submit the Steam popup's OK, still selected: quit)
            host.Run("frames 1");
            Assert.Equal(InputDevice.Joystick, InputManager.GetDevice());
            Assert.False(Cursor.visible);
            Assert.True(InputManager.IsXboxOneController());
            Assert.Equal("E", ButtonsManager.Instance.GetButton(KeyCode.E).name);
            Assert.Same(ButtonsManager.Instance.BlankButton, ButtonsManager.Instance.GetButton(KeyCode.F1));
            host.Run("pad Y 0");
            host.Run("key Space");
            Assert.Equal(InputDevice.Keyboard, InputManager.GetDevice());
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void PadLayoutChosenPerMapIsSavedAndEnabled()
        {
            var host = Menu(out var dir);
            Assert.Contains("pad 0: Xbox One Controller", host.Run("pad connect"));
            host.Run("click Options");
            host.Run("click ControlsButton");
            host.Run("click Controls/PadControls");
            Assert.Contains("XboxOne: active", host.Run("show PadControl/XboxOne"));
            host.Run("click PadControl/Walk/Next");
            Assert.Contains("\"Jump\"", host.Run("show PadControl/XboxOne/A Text.text"));
            host.Run("click PadControl/Apply");
            Assert.Contains("\"WalkCurrentLayout\" t=\"System.String\">A<", Settings(dir));
            InputManager.EnableMap("Walk");
            var maps = Rewired.ReInput.players.Players[0].controllers.maps;
            Assert.True(maps.GetMap(Rewired.ControllerType.Joystick, 0, "Walk", "A").enabled);
            Assert.False(maps.GetMap(Rewired.ControllerType.Joystick, 0, "Walk", "Default").enabled);
        }

        [Fact]
        public void AdvancedGraphicsAreSavedAppliedAndMakeTheQualityCustom()
        {
            var host = Menu(out var dir);
            foreach (var c in new[] { "click Options", "click GraphicsButton", "click Graphics/Advanced", "click GraphicsAdvanced/Default", "click DefaultPopUp/Yes",
                "click GraphicsAdvanced/ShadowQuality/Prev", "click GraphicsAdvanced/Apply" }) host.Run(c);
            Assert.Contains("\"OPTIONS_QualityLevel\" t=\"System.String\">-1<", Settings(dir));
            Assert.Contains("\"OPTIONS_Shadows\" t=\"System.String\">2<", Settings(dir));
            Assert.Equal(4, QualitySettings.GetQualityLevel());
            Assert.Equal(ShadowResolution.High, QualitySettings.shadowResolution);
            Assert.Equal(2f, QualitySettings.lodBias);
            host.Run("click GraphicsAdvanced/Back");
            Assert.Contains("\"Custom\"", host.Run("show Graphics/Quality/Value Text.text"));
            host.Run("click Graphics/Advanced");
            Assert.Contains("\"High\"", host.Run("show GraphicsAdvanced/ShadowQuality/Value Text.text"));
        }

        [Fact]
        public void UnappliedAdvancedGraphicsAreDiscardedOnBack()
        {
            var host = Menu(out var dir);
            foreach (var c in new[] { "click Options", "click GraphicsButton", "click Graphics/Advanced", "click GraphicsAdvanced/ShadowQuality/Next", "click GraphicsAdvanced/Back" }) host.Run(c);
            Assert.Contains("\"Discard the changes? | Yes | No", host.Run("show PopUp"));
            host.Run("click PopUp/Yes");
            Assert.Contains("Graphics: active", host.Run("show Graphics"));
            Assert.DoesNotContain("OPTIONS_Shadows", Settings(dir));
        }

        [Fact]
        public void LanguageSelectorChangesTextsAndIsSaved()
        {
            var host = Menu(out var dir);
            host.Run("click Options");
            host.Run("click LanguageButton");
            host.Run("click LanguageMenu/Language");
            Assert.Contains("\"Deutsch | Zurück\"", host.Run("show LanguageMenu"));
            Assert.Contains("\"Optionen\"", host.Run("show MainMenu/Options/Text Text.text"));
            Assert.Contains("\"LANGUAGE_ID\" t=\"System.String\">1<", Settings(dir));
            host.Run("click LanguageMenu/Language");
            Assert.Contains("\"English | Back\"", host.Run("show LanguageMenu"));
            Assert.Contains("\"LANGUAGE_ID\" t=\"System.String\">0<", Settings(dir));
        }

        [Fact]
        public void JournalActionOpensJournalTurnsPagesAndJumpsByBookmark()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start("Build_Stream_Main");
            foreach (var c in new[] { "frames 120", "key Return", "frames 60", "click Back", "click Continue", "frames 90" }) host.Run(c); // the welcome window, its DigTube page
            host.Run("action Journal");
            host.Run("frames 60");
            Assert.Contains("\"Getting started | Next", host.Run("show Journal"));
            host.Run("click Journal/Next");
            Assert.Contains("Page2: active", host.Run("show Journal/Chapter1/Page2"));
            host.Run("click Journal/Next");
            Assert.Contains("\"Machines | Next", host.Run("show Journal"));
            Assert.Contains("= (-100.0", host.Run("show Journal/Bookmark1 Transform.localPosition"));
            host.Run("click Bookmark1");
            Assert.Contains("\"Getting started | Next", host.Run("show Journal"));
            Assert.Contains("Page1: active", host.Run("show Journal/Chapter1/Page1"));
        }
    }
}
