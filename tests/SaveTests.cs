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
        // The world with a saveable gold bar (volume 12.5); the economy object gets the SaveMe the game gives it.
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
            var eco = Object.FindObjectOfType<GameStateManager>().gameObject;
            if (eco.GetComponent<SaveSystem.SaveMe>() == null) eco.AddComponent<GoldDiggerS.SaveMe>().SaveID = "GameStateManager";
            var bar = new GameObject("GoldBar");
            bar.SetActive(false);
            bar.AddComponent<MeshRenderer>(); bar.AddComponent<Rigidbody>(); bar.AddComponent<BoxCollider>();
            bar.AddComponent<GoldDiggerS.SaveMe>().SaveID = "GoldBar";
            bar.AddComponent<GoldBar>().GoldVolume = 12.5f;
            bar.SetActive(true);
            host.Run("frames 5");
        }

        // The save runs on a thread: let frames pass until the slot's description (written after it) is there.
        static string Saved(GameHost host, string dir, string slot)
        {
            var file = Path.Combine(dir, "Saves", slot, "SmallDescription.txt");
            for (int i = 0; i < 300 && !File.Exists(file); i++) { Thread.Sleep(20); host.Run("frames 1"); }
            host.Run("frames 2");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        static void Change() { Object.FindObjectOfType<GoldBar>().GoldVolume = 3f; Object.FindObjectOfType<GameStateManager>().Cash = 5f; }

        [Fact]
        public void QuickSaveWritesTheSlotAndQuickLoadRestoresTheWorld()
        {
            var dir = TestData.NewFolder();
            var host = World(dir);
            host.Run("action QuickSave");
            Assert.Contains("<Cash>10000</Cash>", Saved(host, dir, "QuickSave"));
            var data = File.ReadAllBytes(Path.Combine(dir, "Saves/QuickSave/CheckpointData.sav"));
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(data, 0, 2));
            Assert.True(File.Exists(Path.Combine(dir, "Saves/QuickSave/Screenshot.jpg")));
            Change();
            host.Run("action QuickLoad");
            host.Run("frames 5");
            Assert.Contains("= 12.5", host.Run("show GoldBar GoldBar.GoldVolume"));
            Assert.Contains("= 10000", host.Run("show Economy GameStateManager.Cash"));
        }

        [Fact]
        public void QuickLoadRefusesAMissingSlotACorruptFileAndANewerRevision()
        {
            var dir = TestData.NewFolder();
            var host = World(dir);
            Change();
            Assert.Contains("CheckpointData.sav load failed 2", host.Run("action QuickLoad"));
            var file = Path.Combine(dir, "Saves/QuickSave/CheckpointData.sav");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "PK not a save");
            Assert.Contains("CheckpointData.sav load failed 2", host.Run("action QuickLoad"));
            File.WriteAllText(file, "<?xml version=\"1.0\"?><XmlData><SceneName>Build_Stream_Main</SceneName><Revision>9999</Revision></XmlData>");
            Assert.Contains("Wrong Revision load failed", host.Run("action QuickLoad"));
            host.Run("wait 1");
            Assert.Contains("= 3", host.Run("show GoldBar GoldBar.GoldVolume"));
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
            if (digger.GetComponent<SaveSystem.SaveMe>() == null) digger.gameObject.AddComponent<GoldDiggerS.SaveMe>().SaveID = digger.name;
            var field = typeof(GoldTerrainDigger).GetField("GeologicalGoldData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            System.Array.Clear((float[,,])field.GetValue(digger));
            host.Run("action QuickSave");
            Saved(host, dir, "QuickSave");
            ((float[,,])field.GetValue(digger))[1, 1, 1] = 50f;
            host.Run("action QuickLoad");
            host.Run("frames 5");
            Assert.Equal(0f, System.Linq.Enumerable.Sum(System.Linq.Enumerable.Cast<float>((float[,,])field.GetValue(digger))));
        }

        // The in-game menu opened as the Pause key does (InputManager.Update: MenuManager.Show), then its Game page.
        static string Menu(GameHost host, params string[] commands)
        {
            host.Run("wait 1");
            MenuManager.Instance.Show();
            var output = "";
            foreach (var c in new[] { "frames 30", "click GameButton" }) host.Run(c);
            foreach (var c in commands) output += host.Run(c);
            return output;
        }

        [Fact]
        public void MenuSavesToANamedSlotListsItWithItsDescriptionLoadsAndDeletesIt()
        {
            var dir = TestData.NewFolder();
            var host = World(dir);
            Menu(host, "click SaveGame", "click NewSlot", "type NewSlotText Mine", "click SaveMenu/Save");
            Assert.Contains("<Cash>10000</Cash>", Saved(host, dir, "Mine"));
            Change();
            var list = Menu(host, "click LoadGame", "click Mine", "show LoadMenu/Description/Money Text.text", "show LoadMenu/Description/SaveName Text.text");
            Assert.Contains("Money Text.text = \"10000\"", list);
            Assert.Contains("SaveName Text.text = \"1. Mine\"", list);
            host.Run("click LoadMenu/Load"); host.Run("frames 10");
            Assert.Contains("= 12.5", host.Run("show GoldBar GoldBar.GoldVolume"));
            Menu(host, "click LoadGame", "click Mine", "click LoadMenu/Delete", "click DeletePopUp/Yes");
            Assert.False(Directory.Exists(Path.Combine(dir, "Saves/Mine")));
        }
    }
}
