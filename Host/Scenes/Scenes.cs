// The scene builders: each creates the objects and references that a scene's scripts need (no game logic).
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        // Build order: index 0 is the main menu, as the game's LoadSceneAsync(0) expects.
        public static readonly string[] Order = { "Main_Menu_Scene", "Build_Stream_Main", "ALLOTMENT I", "Town", "main_menu", "TerrainTest", "EnvironmentGatorDemo" };

        public static void Register()
        {
            Engine.RegisterScene("Main_Menu_Scene", s => MainMenu());
            Engine.RegisterScene("Build_Stream_Main", s => World());
            Engine.RegisterScene("ALLOTMENT I", s => { AllotmentGold(); AllotmentMachines(); AllotmentPanning(); AllotmentWashplant(); AllotmentRopes(); ClaimSaves(s); });
            Engine.RegisterScene("Town", s => Town());
            Engine.RegisterScene("main_menu", s => ScreenplayMenu());
            Engine.RegisterScene("TerrainTest", s => ScreenplayMission());
            Engine.RegisterScene("EnvironmentGatorDemo", s => LegacyEnvironmentGator());
        }

        static void World()
        {
            WorldCore();
            WorldMenu();
            WorldSave();
            WorldEconomy();
            WorldMissions();
            WorldWeather();
            WorldDebug();
        }

        static partial void WorldCore();
        static partial void WorldMenu();
        static partial void WorldSave();
        static partial void WorldEconomy();
        static partial void WorldMissions();
        static partial void WorldWeather();
        static partial void WorldDebug();
        static partial void AllotmentGold();
        static partial void AllotmentMachines();
        static partial void AllotmentPanning();
        static partial void AllotmentWashplant();
        static partial void AllotmentRopes();
        static partial void ClaimSaves(UnityEngine.SceneManagement.Scene scene);
        static partial void Town();
        static partial void ScreenplayMenu();
        static partial void ScreenplayMission();
        static partial void LegacyEnvironmentGator();

        static GameObject Obj(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
    }
}
