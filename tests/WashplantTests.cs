using GoldDigger;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WashplantTests
    {
        // Digs a shovel load on the claim and throws it into a hopper (the mobile wash plant's by default), then puts the shovel away.
        static void Fill(GameHost host, string hopper = "MobileWashplant/Fill")
        {
            host.Run("action Item2"); host.Run("goto GeologicalLayer"); host.Run("hold ToolAction1"); host.Run("frames 70"); host.Run("release ToolAction1"); host.Run("frames 60");
            host.Run("goto " + hopper); host.Run("hold ToolAction2"); host.Run("frames 30"); host.Run("release ToolAction2"); host.Run("frames 60"); host.Run("action Item2");
        }

        [Fact] // shovel loads in the hopper; with generator and pump running and the plant switched on, dirt and gold go to its bucket
        public void MobileWashplantWashesThrownDirtIntoItsBucketOnceRunning()
        {
            var host = GoldTests.Claim();
            Fill(host);
            float fill = GoldTests.Num(host.Run("show MobileWashplant MobileWashplant.CurrentFill")), gold = GoldTests.Num(host.Run("show MobileWashplant MobileWashplant.GoldCount"));
            float magnetite = GoldTests.Num(host.Run("show MobileWashplant MobileWashplant.MagnetiteFill"));
            Assert.True(fill > 0f && gold > 0f && magnetite > 0f);
            host.Run("action QuickSave"); host.Run("wait 1");
            host.Run("goto MobileWashplant/Button_OnOff"); host.Run("action Action"); host.Run("wait 2");
            Assert.Contains("False", host.Run("show MobileWashplant MobileWashplant.OnOff.On")); // no power, no water: the switch falls back
            Assert.Equal(fill, GoldTests.Num(host.Run("show MobileWashplant MobileWashplant.CurrentFill")));
            host.Run("goto WashplantGenerator/OnOffSwitch"); host.Run("action Action");
            host.Run("goto WashplantPump/PumpSwitch"); host.Run("hold Action"); host.Run("release Action");
            host.Run("goto MobileWashplant/Button_OnOff"); host.Run("action Action"); host.Run("wait 2");
            Assert.Equal(0f, GoldTests.Num(host.Run("show MobileWashplant MobileWashplant.CurrentFill")));
            Assert.Equal(gold, GoldTests.Num(host.Run("show MobileWashplantBucket Bucket.Gold")), 6);
            Assert.Equal(fill * 0.2f, GoldTests.Num(host.Run("show MobileWashplantBucket Bucket.MudVolume")), 6);
            host.Run("action QuickLoad"); host.Run("wait 3"); // the quick save's load puts back the hopper's magnetite too
            Assert.Equal(magnetite, GoldTests.Num(host.Run("show MobileWashplant MobileWashplant.MagnetiteFill")));
        }

        // Carries a part lying beside the wash plant frame into its holder (the holder snaps it in place) and lets go.
        static void Mount(GameHost host, string part)
        {
            host.Run("goto " + part); host.Run("action Action"); host.Run("goto " + part + "Holder"); host.Run("frames 10"); host.Run("action Action");
        }

        [Fact] // shaker, trommel, sluice box with miner's mosses and duplex jig mounted, powered and watered: thrown dirt's gold goes to mosses and jig buckets
        public void AssembledWashplantWashesGoldIntoMinersMossAndJigBuckets()
        {
            var host = GoldTests.Claim();
            foreach (var p in new[] { "Shaker", "Trommel", "SluiceBox3" }) Mount(host, p);
            host.Run("goto WashplantGenerator/OnOffSwitch"); host.Run("action Action");
            host.Run("goto WashplantPump/PumpSwitch"); host.Run("hold Action"); host.Run("release Action");
            Fill(host, "WashplantFrame/WashplantHopper"); // no jig yet: the mosses catch the gold, no bucket fills
            float moss = GoldTests.Num(host.Run("show SluiceMoss0 MinersMoss.GoldVolume"));
            Assert.True(moss > 0f && GoldTests.Num(host.Run("show SluiceMoss1 MinersMoss.GroundVolume")) > 0f);
            Assert.Equal(0f, GoldTests.Num(host.Run("show JigBucket1 Bucket.Gold")));
            Mount(host, "DuplexJig"); host.Run("wait 1.5");
            Fill(host, "WashplantFrame/WashplantHopper");
            Assert.True(GoldTests.Num(host.Run("show SluiceMoss0 MinersMoss.GoldVolume")) > moss);
            Assert.True(GoldTests.Num(host.Run("show JigBucket1 Bucket.Gold")) > 0f && GoldTests.Num(host.Run("show JigBucket2 Bucket.MudVolume")) > 0f);
        }

        [Fact] // the gold counter washes only with a trommel mounted (and powered) after the shaker: without it the mosses stay empty
        public void AssembledWashplantWithoutTrommelCatchesNoGold()
        {
            var host = GoldTests.Claim();
            foreach (var p in new[] { "Shaker", "SluiceBox3" }) Mount(host, p);
            host.Run("goto WashplantGenerator/OnOffSwitch"); host.Run("action Action");
            host.Run("goto WashplantPump/PumpSwitch"); host.Run("hold Action"); host.Run("release Action");
            Fill(host, "WashplantFrame/WashplantHopper");
            Assert.Contains("True", host.Run("show Shaker WaterConsumer.HaveWater"));
            Assert.Equal(0f, GoldTests.Num(host.Run("show Shovel(Clone) Shovel.CurrentVolume")));
            Assert.Equal(0f, GoldTests.Num(host.Run("show SluiceMoss0 MinersMoss.GoldVolume")) + GoldTests.Num(host.Run("show SluiceMoss1 MinersMoss.GoldVolume")));
        }
    }
}
