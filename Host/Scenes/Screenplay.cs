// Builders of the other games' scenes (helper "missions"): the Screenplay front end `main_menu` and the mission level `TerrainTest`.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void ScreenplayMenu()
        {
            var cam = Obj("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            Obj("EventSystem").AddComponent<EventSystem>();
            Obj("LocaleManager").AddComponent<LocaleManager>();
            var managers = Obj("Managers");
            managers.AddComponent<InputManager>();
            managers.AddComponent<CursorManager>();
            Obj("CheckpointManager").AddComponent<CheckpointManager>();   // MissionLoadingManager tells it when a scene is loaded
            Obj("GameStateManager").AddComponent<GoldDigger.GameStateManager>();
            if (!MissionLoadingManager.IsInstanced()) SpBoot();   // first start: the persistent loader and the logos

            var canvas = Obj("Canvas").transform;
            canvas.gameObject.AddComponent<Canvas>();
            var places = new List<MenuPlace>();
            GameObject Menu(string name)
            {
                var go = Obj(name, canvas);
                go.AddComponent<CanvasGroup>();
                places.Add(new MenuPlace { MenuObject = go, CameraTransform = Obj(name + "Camera").transform, TransitionDuration = 1f });
                places[places.Count - 1].CameraTransform.position = new Vector3(places.Count * 5f, 1f, 0f);
                return go;
            }

            var main = Menu("MainMenu").AddComponent<MainMenuManager>();
            main.Buttons = new[] { SpButton(main.transform, "MENU_CONTINUE", main.Continue), SpButton(main.transform, "MENU_NEW_GAME", main.NewGame),
                SpButton(main.transform, "MENU_TIME_TRIAL", main.TimeTrial), SpButton(main.transform, "MENU_GARAGE", main.Garage) };
            SpButton(main.transform, "MENU_TROPHIES", main.Trophies);
            SpButton(main.transform, "MENU_EXIT", main.Exit);

            var missions = Menu("MissionMenu").AddComponent<MissionMenuManager>();
            missions.MissionsPanel = Obj("MissionsPanel", missions.transform);
            Obj("Header", missions.MissionsPanel.transform);
            var prefab = Engine.CreatePrefab("MissionButton");
            var mb = prefab.AddComponent<MissionButton>();
            mb.MyButton = prefab.AddComponent<Button>();
            prefab.AddComponent<EventTrigger>();
            mb.Label = SpText(prefab.transform, "Label", "");
            mb.Icon = Obj("Icon", prefab.transform).AddComponent<Image>();
            mb.SelectedIcon = Obj("SelectedIcon", prefab.transform).AddComponent<Image>();
            missions.MissionButtonPrefab = prefab;
            missions.MissionImage = Obj("MissionImage", missions.transform).AddComponent<Image>();
            foreach (var n in new[] { "MissionSelect", "MissionDetails", "MissionDescriptionLocationTitle", "MissionDescriptionLocation", "MissionDescriptionObjectiveTitle", "MissionDescriptionObjective" })
                typeof(MissionMenuManager).GetField(n).SetValue(missions, SpText(missions.transform, n, ""));
            missions.BackButton = SpButton(missions.transform, "Back", missions.Back);
            missions.PlayButton = SpButton(missions.transform, "Play", missions.Play);

            var trials = Menu("TimeTrialMenu").AddComponent<TimeTrialMenuManager>();
            trials.Missions = new TimeTrialMissionMenu[0];   // TimeTrialData.Records holds no record
            trials.BackButton = SpButton(trials.transform, "Back", trials.Back);

            var garage = Menu("GarageMenu").AddComponent<GarageMenuManager>();
            garage.Machines = new List<GameObject>();
            for (int i = 0; i < 7; i++) garage.Machines.Add(Obj("Machine" + i, garage.transform));
            garage.Garage = SpText(garage.transform, "Garage", "");
            garage.Counter = SpText(garage.transform, "Counter", "");
            for (int i = 0; i < 5; i++) { garage.Params.Add(SpText(garage.transform, "Param" + i, "MENU_GARAGE_PARAM_" + i)); garage.Values.Add(SpText(garage.transform, "Value" + i, "")); }
            garage.NextButton = SpButton(garage.transform, "Next", garage.Next);
            garage.PrevButton = SpButton(garage.transform, "Prev", garage.Prev);
            garage.BackButton = SpButton(garage.transform, "Back", garage.Back);

            Obj("MenuCameraManager").AddComponent<MenuCameraManager>().MenuPlaces = places;
        }

        // The mission level: MissionData plays both missions in TerrainTest, the world with the demo mission.
        static partial void ScreenplayMission()
        {
            World();
            if (!MissionLoadingManager.IsInstanced()) SpBoot(false);
        }

        // The boot objects of the Screenplay game: the persistent MissionLoadingManager (loading screen) and the logos.
        static void SpBoot(bool logos = true)
        {
            var go = Obj("MissionLoadingManager");
            go.AddComponent<AudioSource>();
            var lm = go.AddComponent<MissionLoadingManager>();
            lm.LoadingScreenGroup = Obj("LoadingScreenGroup", go.transform).AddComponent<CanvasGroup>();
            lm.FadeGroup = Obj("FadeGroup", go.transform).AddComponent<CanvasGroup>();
            lm.MissionName = SpText(go.transform, "MissionName", "");
            lm.MissionLocation = SpText(go.transform, "MissionLocation", "");
            lm.LoadingText = SpText(go.transform, "LoadingText", "");
            foreach (var n in new[] { "LoadingScreen", "IconBody", "IconHook" })
                typeof(MissionLoadingManager).GetField(n).SetValue(lm, Obj(n, go.transform).AddComponent<Image>());
            lm.MissionScreens = new List<MissionScreen>();
            for (int i = 1; i < 14; i++)   // LoadMainMenu shows the screen of a random mission 1..13
                lm.MissionScreens.Add(new MissionScreen { Mission = (MissionNumber)i, Screen = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero) });
            if (!logos) return;
            var l = Obj("Logos").AddComponent<Logos>();
            foreach (var n in new[] { "FadeScreenGroup", "BelroRaGroup", "AlvaVikGroup" })
                typeof(Logos).GetField(n).SetValue(l, Obj(n, l.transform).AddComponent<CanvasGroup>());
        }

        static Text SpText(Transform parent, string name, string text)
        {
            var t = Obj(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        static Button SpButton(Transform parent, string key, UnityAction onClick)
        {
            var b = Obj(key, parent).AddComponent<Button>();
            SpText(b.transform, "Text", key);
            b.onClick.AddListener(onClick);
            return b;
        }
    }
}
