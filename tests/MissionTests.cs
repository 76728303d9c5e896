using System.IO;
using Host;
using SaveSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class MissionTests
    {
        static GameHost World(bool claim)
        {
            var host = new GameHost(TestData.NewFolder());
            MissionDemo.ShouldRunDemo = true;   // the menu's new-game choice (free mode clears it for the whole process)
            host.Start("Build_Stream_Main");
            if (claim) SceneManager.LoadSceneAsync("ALLOTMENT I", LoadSceneMode.Additive);
            // the welcome window, the DigTube page it opens, then back to the game
            foreach (var c in new[] { "frames 120", "key Return", "frames 60", "click Back", "frames 10", "click Continue", "frames 90" }) host.Run(c);
            return host;
        }

        static string Stage(GameHost host) { return host.Run("show MissionDemo MissionDemo.Stage"); }

        [Fact] // J44: the demo mission runs: PDA message, objective, then enter the pickup, start it, walk to the marker
        public void DemoMissionAdvancesOnPlayerEvents()
        {
            var host = World(true);
            Assert.Contains("= 1", Stage(host));
            Assert.Contains("\"Get in the pickup\"", host.Run("show HUD/ObjectiveText Text.text"));
            Assert.Contains("Drive to your claim", host.Run("show PDA/Messages"));
            var save = Path.Combine(Application.persistentDataPath, "Saves", "Default", "SmallDescription.txt");   // quick save on a stage change (on a thread)
            for (int i = 0; i < 200 && !File.Exists(save); i++) { System.Threading.Thread.Sleep(20); host.Run("frames 1"); }
            Assert.True(File.Exists(save));
            host.Run("goto Pickup/Door");
            host.Run("action Action");
            host.Run("frames 90");
            Assert.Contains("= 2", Stage(host));
            host.Run("action Engine");
            host.Run("frames 60");
            Assert.Contains("= 3", Stage(host));
            Assert.Contains("\"Drive to the marker on your claim\"", host.Run("show HUD/ObjectiveText Text.text"));
            host.Run("action Action");
            host.Run("frames 90");
            host.Run("goto Allotment1Marker");
            host.Run("wait 1");
            Assert.Contains("= 5", Stage(host));
            Assert.Contains("Pan for gold", host.Run("show PDA/Messages"));
            Assert.Contains("= 6", host.Run("show PDA PDAManager.DiaryMessages.Count"));
        }

        [Fact] // a marker of a later objective stays hidden: walking there changes nothing
        public void MarkerOfALaterObjectiveIsIgnored()
        {
            var host = World(false);
            Assert.Contains("inactive", host.Run("show Allotment1Marker"));
            host.Run("goto Allotment1Marker");
            host.Run("wait 1");
            Assert.Contains("= 1", Stage(host));
            Assert.Contains("= 2", host.Run("show PDA PDAManager.DiaryMessages.Count"));
        }

        [Fact] // J45: Steam is not running: the achievement of a deadly fall stores nothing
        public void DeathStoresNoAchievementWithoutSteam()
        {
            var host = World(false);
            host.Run("goto YardTowerTop");
            host.Run("axis Vertical 1");
            Assert.DoesNotContain("TakeDamage", host.Run("frames 150"));   // the achievement call returns cleanly
            Assert.Contains("= 0", host.Run("show Player Player.Health"));
            host.Run("wait 4");
            Assert.False(SaveManager.GetGameData().HasKey("DUMB_WAYS_TO_DIE"));
        }

        [Fact] // the logos play through by themselves, then the persistent loader brings up the main menu
        public void LogosLoadTheMainMenu()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start("main_menu");
            Assert.Contains("= 1", host.Run("show Logos/FadeScreenGroup CanvasGroup.alpha"));
            Assert.DoesNotContain("Loading main_menu", host.Run("wait 10"));
            Assert.Contains("Loading main_menu", host.Run("wait 6"));
            Assert.Contains("not found", host.Run("show Logos"));
            Assert.Contains("= 0", host.Run("show MissionLoadingManager/LoadingScreenGroup CanvasGroup.alpha"));
        }

        [Fact] // J50: logos, Screenplay main menu, new game, mission select, play → the mission level loads and its mission runs
        public void NewGameLoadsTheFirstMissionLevel()
        {
            var host = new GameHost(TestData.NewFolder());
            SaveManager.GetGameData().SetInt("M01_Gold_Fever_Tutorial", 0);
            MissionDemo.ShouldRunDemo = true;
            host.Start("main_menu");
            host.Run("key Escape");
            host.Run("wait 1");
            Assert.Contains("= 0", host.Run("show MissionLoadingManager/LoadingScreenGroup CanvasGroup.alpha"));
            host.Run("click MENU_NEW_GAME");
            host.Run("wait 2");
            Assert.Contains("= True", host.Run("show MissionMenu CanvasGroup.blocksRaycasts"));
            Assert.Contains("\"Gold Fever | Locked\"", host.Run("show MissionMenu/MissionsPanel"));
            host.Run("click MissionMenu/Play");
            Assert.Contains("Loading TerrainTest", host.Run("wait 3"));
            Assert.Equal("TerrainTest", SceneManager.GetActiveScene().name);
            Assert.Contains("= 1", Stage(host));
        }

        [Fact] // with mission 1 done, Continue and Garage open; locked machines show "???" (no mission counts as completed)
        public void GarageShowsLockedMachines()
        {
            var host = new GameHost(TestData.NewFolder());
            SaveManager.GetGameData().SetInt("M01_Gold_Fever_Tutorial", 1);
            try
            {
                host.Start("main_menu");
                host.Run("key Escape");
                host.Run("wait 1");
                Assert.Contains("= True", host.Run("show MainMenu/MENU_GARAGE Button.interactable"));
                host.Run("click MENU_TIME_TRIAL");   // locked until all missions are done: the click does nothing
                host.Run("wait 2");
                Assert.Contains("= False", host.Run("show TimeTrialMenu CanvasGroup.blocksRaycasts"));
                host.Run("click MENU_GARAGE");
                host.Run("wait 2");
                Assert.Contains("= True", host.Run("show GarageMenu CanvasGroup.blocksRaycasts"));
                host.Run("click GarageMenu/Next");
                Assert.Contains("\"???\"", host.Run("show GarageMenu/Value0 Text.text"));
                Assert.Contains("inactive", host.Run("show GarageMenu/Machine1"));
                host.Run("click GarageMenu/Back");
                host.Run("wait 2");
                Assert.Contains("= True", host.Run("show MainMenu CanvasGroup.blocksRaycasts"));
            }
            finally { SaveManager.GetGameData().SetInt("M01_Gold_Fever_Tutorial", 0); }
        }
    }
}
