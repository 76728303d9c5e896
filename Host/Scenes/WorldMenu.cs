// Builder part of Build_Stream_Main: the in-game (pause) menu and the front-end managers of the world.
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void WorldMenu()
        {
            Obj("LocaleManager").AddComponent<LocaleManager>();
            FeManagers(true);
            var canvas = Obj("MenuCanvas");
            canvas.AddComponent<Canvas>();
            var mm = FeMenuManager(canvas.transform, true);
            var root = mm.transform;
            var top = FeMenu<MenuObject>(root, "PauseMenu", null);
            mm.Menu = top; mm.MenuMap = FeMenu<MenuObject>(root, "MenuMap", null);
            var game = FeMenu<MenuObject>(root, "Game", mm.MenuMap); // Back (leaving the menu) shows its previous menu
            var options = FeMenu<MenuObject>(root, "Options", game);
            var diary = FeMenu<MenuDiary>(root, "Diary", game);
            var tube = FeMenu<Notebook>(root, "DigTube", game);
            var help = FeMenu<MenuHelp>(root, "Help", game);
            var journal = FeMenu<MenuDiary2>(root, "Journal", game);
            for (int c = 1; c <= 2; c++)
            {
                var ch = Obj("Chapter" + c, journal.transform).AddComponent<JournalChapter>();
                ch.Title = "JOURNAL_CHAPTER_" + c;
                ch.TitleText = Obj("Title", ch.transform).AddComponent<Text>();
                for (int p = 1; p <= 2; p++) Obj("Page" + p, ch.transform).AddComponent<JournalPage>();
                var bm = Obj("Bookmark" + c, journal.transform);
                bm.AddComponent<Button>();
                bm.AddComponent<JournalBookmark>().Label = Obj("Label", bm.transform).AddComponent<Text>();
                bm.transform.localPosition = new Vector3(100f, -50f * c, 0f);
            }
            FeButton(journal, "Next", "MENU_NEXT", journal.Next);
            FeButton(journal, "Prev", "MENU_PREV", journal.Prev);
            mm.MenuShowedOnStart = mm.LastOpenMenu = game;
            var map = Object.FindObjectOfType<MapMenu>(); // the world's map (World.cs) on the menu's map page
            map.transform.SetParent(mm.MenuMap.transform, false);
            mm.MapMenuOnStart = map;
            mm.FristMenus.Add(game);
            var loading = Obj("LoadingCanvas"); // outside the menu, which turns itself off when closed
            loading.AddComponent<Canvas>();
            // the loading screen stands active in the scene; its Awake hides it unless LevelLoadingManager is loading (new game, load)
            mm.MyMenuLoading = FeLoading(loading.transform, true);
            var exit = FePopUp<MenuPopUpExit>(root, "ExitPopUp", "MENU_EXIT_QUESTION");
            exit.NewGameScreen = mm.MyMenuLoading;
            foreach (var b in new[] { FeButton(top, "GameButton", "MENU_GAME", () => game.Show(true)), FeButton(top, "OptionsButton", "MENU_OPTIONS", () => options.Show(true)),
                FeButton(top, "DiaryButton", "MENU_DIARY", () => diary.Show(true)), FeButton(top, "DigTubeButton", "MENU_DIGTUBE", mm.ShowDigTube), FeButton(top, "HelpButton", "MENU_HELP", () => help.Show(true)) })
                mm.UpMenuObject.Add(b);
            FeButton(game, "Continue", "MENU_CONTINUE", mm.ClickedBack);
            FeButton(game, "ExitToMenu", "MENU_EXIT_TO_MENU", () => exit.ShowPopUp());
            FeButton(game, "Quit", "MENU_QUIT", mm.ForceExit);
            FeOptions(mm, options);
            diary.DiaryTexts = Obj("DiaryTexts", diary.transform).AddComponent<RectTransform>().gameObject.AddComponent<Text>();
            diary.Slider = diary.gameObject.AddComponent<ScrollRect>();
            foreach (var f in new[] { "ImageWhenNothing", "ImageDigTube", "VideoImage", "InstallMedia" })
                typeof(Notebook).GetField(f).SetValue(tube, Obj(f, tube.transform));
            tube.UpText = Obj("UpText", tube.transform).AddComponent<Text>();
            tube.HelpMenuText = Obj("HelpMenuText", tube.transform).AddComponent<Text>();
            tube.SubtitlesText = Obj("Subtitles", tube.transform).AddComponent<Text>();
            tube.Texture = new RenderTexture(640, 360, 0);
            FeButton(tube, "Movie1", "DIGTUBE_MOVIE_1", () => tube.Play("/DigTube/Movie1.mp4", "DIGTUBE_MOVIE_1"));
            FeButton(help, "Guide", "MENU_GUIDE", help.OpenGUIDE);
            FeButton(help, "Discord", "MENU_DISCORD", help.OpenDiscord);
            foreach (var m in new MenuObject[] { diary, tube, help, journal }) FeButton(m, "Back", "MENU_BUTTON_BACK", mm.ClickedBack);
        }
    }
}
