using GoldDigger;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PanningTests
    {
        // Dig, shovel into the bucket, pour it into the pan, walk to the pump (switch it on: its hose fills the bowl), put the pan in the bowl and shake it.
        static GameHost FillAndShake(bool water)
        {
            Random.InitState(1);   // the thrown dirt and the washed lumps fall at random places; one fixed sequence
            var host = GoldTests.Claim();
            foreach (var c in new[] { "action Item2", "goto GeologicalLayer", "hold ToolAction1", "frames 70", "release ToolAction1", "frames 60",
                "goto PanBucket/ShovelHolder", "action Action", "frames 90", "action Item2", "goto PanBucket", "action Action",
                "goto GoldPan/BucketHolder", "action Action", "frames 150" }) host.Run(c);
            Assert.True(GoldTests.Num(host.Run("show GoldPan GoldPan._GoldVolume")) > 0f);
            host.Run("goto WaterPump/PumpSwitch");
            if (water) { host.Run("hold Action"); host.Run("release Action"); }
            host.Run("goto GoldPan"); host.Run("action Action"); host.Run("goto PanningSystem/GoldPanHolder"); host.Run("action Action"); host.Run("frames 60");
            Assert.Contains("True", host.Run("show PanningSystem PanningSystem._IsPannning"));
            for (int i = 0; i < (water ? 20 : 8); i++) { host.Run("axis Horizontal 1"); host.Run("frames 20"); host.Run("axis Horizontal -1"); host.Run("frames 20"); }
            host.Run("axis Horizontal 0");
            return host;
        }

        [Fact] // the washed gold lump picked with the snuffer bottle is added to the player's gold
        public void PanningInTheWateredBowlWashesTheGoldAndTheSnufferBottlePicksItForThePlayer()
        {
            var host = FillAndShake(true);
            Assert.Contains("True", host.Run("show GoldLump(Clone) PanningVolume.IsGold"));
            Assert.Equal(1f, GoldTests.Num(host.Run("show GoldLump(Clone) PanningVolume._materialScale")));   // gold only once its dirt colour is washed off
            float gold = GoldTests.Num(host.Run("show Economy GameStateManager.Gold"));
            host.Run("action ChangeMode"); host.Run("frames 10"); host.Run("look GoldLump(Clone)"); host.Run("action Action"); host.Run("wait 3");
            Assert.True(GoldTests.Num(host.Run("show Economy GameStateManager.Gold")) > gold);
            host.Run("action ExitPanning"); host.Run("frames 10");
            Assert.Contains("False", host.Run("show PanningSystem PanningSystem._IsPannning"));
        }

        [Fact] // without water in the bowl (pump off) shaking does not wash the dirt off the gold
        public void PanningInADryBowlLeavesTheGoldInItsDirt()
        {
            var host = FillAndShake(false);
            Assert.Contains("False", host.Run("show GoldLump(Clone) PanningVolume.IsGold"));
            Assert.Contains("True", host.Run("show GoldLump(Clone) PanningVolume.IsDirtGold"));
        }
    }
}
