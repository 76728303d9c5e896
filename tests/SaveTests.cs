using System.IO;
using System.Threading;
using GoldDigger;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        // The world, past its welcome window.
        static GameHost World(string dir)
        {
            var host = new GameHost(dir);
            host.Start("Build_Stream_Main");
            Prepare(host);
            return host;
        }

        static void Prepare(GameHost host)
        {
            // accept the DigTube window shown on entering the world, leave the DigTube page and the menu it opens
            foreach (var c in new[] { "wait 2", "key Return", "wait 1", "click DigTube/Back", "click Continue", "wait 1" }) host.Run(c);
        }

        // The save runs on a thread: let frames pass until the slot's description (written after it) is there.
        static string Saved(GameHost host, string dir, string slot)
        {
            var file = Path.Combine(dir, "Saves", slot, "SmallDescription.txt");
            for (int i = 0; i < 300 && !File.Exists(file); i++) { Thread.Sleep(20); host.Run("frames 1"); }
            host.Run("frames 2");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        static void Run(GameHost host, string commands) { foreach (var c in commands.Split(';')) host.Run(c.Trim()); }

        static string Drive(string engine) { return "goto Pickup/Door; action Action; frames 90; " + engine + "action Handbrake; hold Vertical; wait 1; release Vertical; action Handbrake; wait 2; action Action; frames 90"; }

        [Fact] // the pickup driven (mission stage 3), quick save; drive on, quick load; a loan and a night in Town, quick load
        public void QuickSaveWritesTheSlotAndQuickLoadRestoresTheWorld()
        {
            var dir = TestData.NewFolder();
            var host = World(dir);
            Run(host, Drive("action Engine; frames 60; "));
            var pickup = host.Run("show Pickup Transform.position");
            Assert.DoesNotContain("(30.0, 0.6, 30.0)", pickup);
            host.Run("action QuickSave");
            Assert.Contains("<Cash>10000</Cash>", Saved(host, dir, "QuickSave"));
            var data = File.ReadAllBytes(Path.Combine(dir, "Saves/QuickSave/CheckpointData.sav"));
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(data, 0, 2));
            Assert.True(File.Exists(Path.Combine(dir, "Saves/QuickSave/Screenshot.jpg")));
            Run(host, Drive(""));
            Assert.NotEqual(pickup, host.Run("show Pickup Transform.position"));
            Run(host, "action QuickLoad; wait 3");
            Assert.Equal(pickup, host.Run("show Pickup Transform.position"));
            Assert.Contains("IsOpen = False", host.Run("show LoadingCanvas/Loading MenuLoading.IsOpen"));
            Run(host, "key Return; frames 60; click Back; click Continue; frames 60; goto Town; frames 120; goto Laptop; action Action; frames 40; click BankButton; frames 40; click LoanTab; click SubmitButton");
            Assert.Contains("= 11000", host.Run("show Economy GameStateManager.Cash"));
            Run(host, "click Bank/Body/Back; frames 40; click Exit; frames 20; goto TownBed; action Action; frames 40; click SleepTillMorning; wait 5; key Return; frames 60");
            Assert.Contains("= 2", host.Run("show Economy GameStateManager.DayCount"));
            Run(host, "action QuickLoad; wait 3");
            Assert.Contains("= 10000", host.Run("show Economy GameStateManager.Cash"));
            Assert.Contains("= 1", host.Run("show Economy GameStateManager.DayCount"));
            host = World(dir); // the game started anew: the demo mission from its first stage, until the quick save is loaded
            Assert.Contains("= 1", host.Run("show MissionDemo MissionDemo.Stage"));
            Run(host, "action QuickLoad; wait 3");
            Assert.Contains("= 3", host.Run("show MissionDemo MissionDemo.Stage"));
        }

        [Fact]
        public void QuickLoadRefusesAMissingSlotACorruptFileAndANewerRevision()
        {
            var dir = TestData.NewFolder();
            var host = World(dir);
            Run(host, Drive("action Engine; frames 60; "));
            var pickup = host.Run("show Pickup Transform.position");
            Assert.Contains("CheckpointData.sav load failed 2", host.Run("action QuickLoad"));
            var file = Path.Combine(dir, "Saves/QuickSave/CheckpointData.sav");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "PK not a save");
            Assert.Contains("CheckpointData.sav load failed 2", host.Run("action QuickLoad"));
            File.WriteAllText(file, "<?xml version=\"1.0\"?><XmlData><SceneName>Build_Stream_Main</SceneName><Revision>9999</Revision></XmlData>");
            Assert.Contains("Wrong Revision load failed", host.Run("action QuickLoad"));
            host.Run("wait 1");
            Assert.Equal(pickup, host.Run("show Pickup Transform.position"));
        }

        [Fact]
        public void AutosaveWritesTheAutoSaveSlotWhenTheClockPassesTheInterval()
        {
            var dir = TestData.NewFolder();
            var host = new GameHost(dir);
            host.Start();
            FrontEndTests.CloseSteamPopUp();
            foreach (var c in new[] { "key Space", "frames 5", "click MainMenu/Play", "click Play/FreeMode", "wait 4" }) host.Run(c);
            Prepare(host);
            Object.FindObjectOfType<GameStateManager>().GameTime += 7f;
            host.Run("wait 6");
            Assert.Contains("<DayCount>", Saved(host, dir, "AutoSave"));
        }

        [Fact]
        public void QuickLoadPutsBackTheClaimsDugOutGoldGrid()
        {
            var dir = TestData.NewFolder();
            var host = new GameHost(dir);
            host.Start();
            FrontEndTests.CloseSteamPopUp();
            foreach (var c in new[] { "key Space", "frames 5", "click MainMenu/Play", "click Play/FreeMode", "wait 4" }) host.Run(c);
            Prepare(host);
            var digger = GameObject.Find("Terrain_Allotment_01").GetComponent<GoldTerrainDigger>();
            var field = typeof(GoldTerrainDigger).GetField("GeologicalGoldData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            System.Array.Clear((float[,,])field.GetValue(digger));
            host.Run("action QuickSave");
            Saved(host, dir, "QuickSave");
            ((float[,,])field.GetValue(digger))[1, 1, 1] = 50f;
            host.Run("action QuickLoad");
            host.Run("frames 5");
            Assert.Equal(0f, System.Linq.Enumerable.Sum(System.Linq.Enumerable.Cast<float>((float[,,])field.GetValue(digger))));
        }

        // The in-game menu opened with the Pause key, then its Game page.
        static string Menu(GameHost host, params string[] commands)
        {
            host.Run("action Pause");
            var output = "";
            foreach (var c in new[] { "frames 30", "click GameButton" }) host.Run(c);
            foreach (var c in commands) output += host.Run(c);
            return output;
        }

        static bool Walks(GameHost host)
        {
            var before = host.Run("show Player Transform.position");
            Run(host, "axis Vertical 1; frames 60; axis Vertical 0");
            return before != host.Run("show Player Transform.position");
        }

        [Fact]
        public void MenuSavesToANamedSlotListsItWithItsDescriptionLoadsAndDeletesIt()
        {
            var dir = TestData.NewFolder();
            var host = World(dir);
            Menu(host, "click SaveGame", "click NewSlot", "type NewSlotText Mine", "click SaveMenu/Save");
            Assert.Contains("<Cash>10000</Cash>", Saved(host, dir, "Mine"));
            Assert.True(Walks(host));
            var list = Menu(host, "click LoadGame", "click Mine", "show LoadMenu/Description/Money Text.text", "show LoadMenu/Description/SaveName Text.text");
            Assert.Contains("Money Text.text = \"10000\"", list);
            Assert.Contains("SaveName Text.text = \"1. Mine\"", list);
            host.Run("click LoadMenu/Load"); host.Run("frames 10");
            Run(host, "wait 3; key Return; frames 60; click Back; click Continue; frames 60"); // the DigTube window after loading
            Assert.True(Walks(host));
            Menu(host, "click LoadGame", "click Mine", "click LoadMenu/Delete", "click DeletePopUp/Yes");
            Assert.False(Directory.Exists(Path.Combine(dir, "Saves/Mine")));
            Run(host, "click Default; click LoadMenu/Delete; click DeletePopUp/Yes"); // the demo mission's checkpoint slot, the last one
            Assert.DoesNotContain("(Clone)", host.Run("tree LoadMenu/Content"));
        }
    }
}
