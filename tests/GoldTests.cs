using GoldDigger;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class GoldTests
    {
        // The world, then the claim loaded additively (as LevelLoadingManager does for a new game); the player holds the claim's shovel.
        internal static GameHost Claim()
        {
            var host = new GameHost(TestData.NewFolder());
            Engine.BeginBuild();
            host.Start("Build_Stream_Main");
            Object.FindObjectOfType<Player>().Tools[0] = Scenes.ShovelTool();
            if (!Object.FindObjectOfType<InputManager>()) new GameObject("InputManager").AddComponent<InputManager>();
            Engine.EndBuild();
            Engine.LoadScene("ALLOTMENT I", LoadSceneMode.Additive); // after the world woke, so the gold map reads an awake claim
            host.Run("frames 2");
            host.Run("frames 30"); host.Run("key Return"); host.Run("frames 60");
            InputManager.UpdatePlayerState(); // what the start-up window's close would do (ShopGUI.HideBlur stops early in the world as built now)
            return host;
        }

        internal static float Num(string shown) { return float.Parse(shown.Substring(shown.LastIndexOf('=') + 1), System.Globalization.CultureInfo.InvariantCulture); }

        static string Dig(GameHost host) { return host.Run("action Item2") + host.Run("goto GeologicalLayer") + host.Run("hold ToolAction1") + host.Run("frames 70") + host.Run("release ToolAction1"); }

        [Fact]
        public void ShovelDigsOwnedClaimIntoDirtGoldAndMagnetiteAndThrowsAHeap()
        {
            Random.InitState(1);   // the dirt lumps' throw is random; one fixed sequence
            var host = Claim();
            Dig(host);
            float dirt = Num(host.Run("show Shovel(Clone) Shovel.CurrentVolume")), gold = Num(host.Run("show Shovel(Clone) Shovel.Gold"));
            Assert.True(dirt > 0f && gold > 0f && Num(host.Run("show Shovel(Clone) Shovel.Magnetite")) > 0f);
            host.Run("frames 60");
            float dug = Num(host.Run("show Terrain_Allotment_01 GoldTerrainDigger.VolumeCounter"));
            Assert.True(dug < 0f);
            host.Run("hold ToolAction2"); host.Run("frames 30"); host.Run("release ToolAction2");
            Assert.Equal(0f, Num(host.Run("show Shovel(Clone) Shovel.CurrentVolume")));
            Assert.True(Num(host.Run("show Terrain_Allotment_01 GoldTerrainDigger.VolumeCounter")) > dug);
        }

        [Fact]
        public void ShovelDoesNotDigAClaimThePlayerDoesNotOwn()
        {
            var host = Claim();
            Object.FindObjectOfType<GoldTerrainDigger>().IsOwner = false;
            Dig(host);
            Assert.Equal(0f, Num(host.Run("show Shovel(Clone) Shovel.CurrentVolume")));
            Assert.Contains("True", host.Run("show Terrain_Allotment_01 GoldTerrainDigger.ShowOwnerOnlyOnce"));
        }
    
        [Fact]
        public void GeneratorSwitchedOnPowersTheSeparatorAndBurnsFuel()
        {
            var host = Claim();
            Assert.Contains("False", host.Run("show MagnetiteSeparator PowerConsumer.HavePower"));
            host.Run("goto MobileGenerator/OnOffSwitch"); host.Run("action Action");
            Assert.Contains("True", host.Run("show MobileGenerator MobilePowerStationController.IsEnabled"));
            Assert.Contains("True", host.Run("show MagnetiteSeparator PowerConsumer.HavePower"));
            host.Run("wait 5");
            Assert.True(Num(host.Run("show MobileGenerator FuelStationController.CurrentCapacity")) < 20f);
        }

        [Fact]
        public void ShovelThrowsDugDirtIntoTheBucket()
        {
            var host = Claim();
            Dig(host); host.Run("frames 60");
            host.Run("goto Bucket/ShovelHolder"); host.Run("action Action"); host.Run("frames 90");
            Assert.Equal(0f, Num(host.Run("show Shovel(Clone) Shovel.CurrentVolume")));
            Assert.True(Num(host.Run("show Bucket Bucket.MudVolume")) > 0f && Num(host.Run("show Bucket Bucket.Gold")) > 0f);
            Assert.True(Num(host.Run("show Bucket Bucket.MagnetiteVolume")) > 0f);
        }
    
        [Fact] // the bucket filled at the river, carried, poured
        public void BucketOfDirtAndRiverWaterPouredIntoThePoweredSeparatorSplitsGoldAndMagnetite()
        {
            var host = Claim();
            Dig(host); host.Run("frames 60");
            host.Run("goto Bucket/ShovelHolder"); host.Run("action Action"); host.Run("frames 90"); host.Run("action Item2");
            host.Run("goto MobileGenerator/OnOffSwitch"); host.Run("action Action");
            host.Run("goto Bucket"); host.Run("action Action"); host.Run("goto River"); host.Run("action Action"); host.Run("frames 90");
            Assert.True(Num(host.Run("show Bucket Bucket.WaterVolume")) > 14f);
            host.Run("goto MagnetiteSeparator/BucketHolder"); host.Run("action Action"); host.Run("frames 150");
            foreach (var n in new[] { "1", "2" })   // the buckets it fills, into its places at its ends
            {
                host.Run("goto SeparatorBucket" + n); host.Run("action Action"); host.Run("frames 10");
                host.Run("look MagnetiteSeparator/Magnetite_Separator/Bucket_" + n); host.Run("frames 5"); host.Run("action Action"); host.Run("frames 30");
            }
            Assert.True(Num(host.Run("show MagnetiteSeparator MagnetiteSeparator.GoldInside")) > 0f && Num(host.Run("show MagnetiteSeparator MagnetiteSeparator.CurrentWater")) > 14f);
            host.Run("goto MobileGenerator"); host.Run("goto MagnetiteSeparator/SeparatorSwitch"); host.Run("hold Action"); host.Run("release Action"); host.Run("frames 60");
            Assert.Contains("True", host.Run("show MagnetiteSeparator MagnetiteSeparator.SwitchEnabled"));
            Assert.True(Num(host.Run("show SeparatorBucket2 Bucket.Gold")) > 0f && Num(host.Run("show SeparatorBucket1 Bucket.MagnetiteVolume")) > 0f);
        }

        [Fact] // water: the pump's hose lies in the creek; switched on, it feeds the wave table's water consumer
        public void PumpSwitchedOnWithHoseInTheCreekWatersTheWaveTable()
        {
            var host = Claim();
            Assert.Contains("False", host.Run("show WaveTable WaterConsumer.HaveWater"));
            host.Run("goto WaterPump/PumpSwitch"); host.Run("hold Action"); host.Run("release Action");
            Assert.Contains("True", host.Run("show WaterPump WaterStationController.HaveWaterIn"));
            Assert.Contains("True", host.Run("show WaveTable WaterConsumer.HaveWater"));
        }

        [Fact] // a bucket of dirt emptied into the powered, watered wave table; switched on, it washes the gold out to the player
        public void WaveTableWashesTheBucketsGoldToThePlayer()
        {
            var host = Claim();
            Dig(host); host.Run("frames 60");
            host.Run("goto Bucket/ShovelHolder"); host.Run("action Action"); host.Run("frames 90"); host.Run("action Item2");
            host.Run("goto MobileGenerator/OnOffSwitch"); host.Run("action Action");
            host.Run("goto WaterPump/PumpSwitch"); host.Run("hold Action"); host.Run("release Action");
            host.Run("goto Bucket"); host.Run("action Action"); host.Run("goto WaveTable/BucketHolder"); host.Run("action Action"); host.Run("frames 150");
            float ground = Num(host.Run("show WaveTable WaveTable.GroundVolume")), gold = Num(host.Run("show Economy GameStateManager.Gold"));
            Assert.True(ground > 0f && Num(host.Run("show WaveTable WaveTable.GoldVolume")) > 0f);
            host.Run("goto WaterPump"); host.Run("goto WaveTable/WaveTableSwitch"); host.Run("hold Action"); host.Run("release Action"); host.Run("wait 5");
            Assert.True(Num(host.Run("show WaveTable WaveTable.GroundVolume")) < ground);
            Assert.True(Num(host.Run("show Economy GameStateManager.Gold")) > gold);
        }

        [Fact] // sale: a bucket of dug dirt emptied into the magnetite trailer parked at the outlet; holding its valve sells the magnetite
        public void MagnetiteTrailerAtTheOutletSellsItsMagnetiteForCash()
        {
            var host = Claim();
            Dig(host); host.Run("frames 60");
            host.Run("goto Bucket/ShovelHolder"); host.Run("action Action"); host.Run("frames 90"); host.Run("action Item2");
            host.Run("goto Bucket"); host.Run("action Action"); host.Run("goto MagnetiteTrailer/BucketHolder"); host.Run("action Action"); host.Run("frames 150");
            Assert.True(Num(host.Run("show MagnetiteTrailer MagnetiteTrailer.CurrentMagnetiteVolume")) > 0f);
            float cash = Num(host.Run("show Economy GameStateManager.Cash"));
            host.Run("goto WaterPump"); host.Run("goto MagnetiteTrailer/Valve"); host.Run("hold Action"); host.Run("frames 60"); host.Run("release Action");
            Assert.Equal(0f, Num(host.Run("show MagnetiteTrailer MagnetiteTrailer.CurrentMagnetiteVolume")));
            Assert.True(Num(host.Run("show Economy GameStateManager.Cash")) > cash);
        }

        [Fact] // shovel loads thrown into the big wash plant's hopper come out as dirt and gold split between its two buckets
        public void BigWashplantSplitsThrownDirtAndGoldIntoItsBuckets()
        {
            var host = Claim();
            Dig(host); host.Run("frames 60");
            host.Run("goto BigWashplant/Hopper"); host.Run("hold ToolAction2"); host.Run("frames 30"); host.Run("release ToolAction2");
            Assert.Equal(0f, Num(host.Run("show Shovel(Clone) Shovel.CurrentVolume")));
            float gold = Num(host.Run("show WashplantBucket1 Bucket.Gold"));
            Assert.True(gold > 0f && Num(host.Run("show WashplantBucket1 Bucket.MudVolume")) > 0f);
            Assert.Equal(gold, Num(host.Run("show WashplantBucket2 Bucket.Gold")));
        }

        [Fact] // dirt thrown into the conveyor hopper; with the generator on, the bucket elevator lifts it into the wash plant
        public void ConveyorAndBucketElevatorCarryThrownDirtIntoTheWashplant()
        {
            var host = Claim();
            Dig(host); host.Run("frames 60");
            host.Run("goto ConveyorGround/CatchGround"); host.Run("hold ToolAction2"); host.Run("frames 30"); host.Run("release ToolAction2");
            Assert.True(Num(host.Run("show ConveyorGround ConveyorGround.Dirt")) > 0f && Num(host.Run("show ConveyorGround ConveyorGround.Gold")) > 0f);
            host.Run("wait 3");
            Assert.True(Num(host.Run("show ConveyorGround ConveyorGround.Dirt")) > 0f); // no power, no lift
            host.Run("frames 60"); host.Run("action Item2"); host.Run("goto MobileGenerator/OnOffSwitch"); host.Run("action Action"); host.Run("wait 6");
            Assert.Equal(0f, Num(host.Run("show ConveyorGround ConveyorGround.Dirt")));
            Assert.True(Num(host.Run("show WashplantBucket1 Bucket.Gold")) > 0f && Num(host.Run("show WashplantBucket2 Bucket.MudVolume")) > 0f);
        }

        [Fact] // hog pan: the dirt box put on the hog pan, a bucket of dirt and river water poured in; the sluice's miner's mosses catch the gold
        public void HogPanWashesABucketOfDirtAndWaterIntoItsMinersMosses()
        {
            var host = Claim();
            Dig(host); host.Run("frames 60");
            host.Run("goto Bucket/ShovelHolder"); host.Run("action Action"); host.Run("frames 90"); host.Run("action Item2");
            host.Run("goto HogPanDirtBox"); host.Run("action Action"); host.Run("goto HogPan/MudBox"); host.Run("action Action");
            Assert.Contains("HogPanDirtBox", host.Run("show HogPan HogPan.DirtBox"));
            host.Run("goto Bucket"); host.Run("action Action"); host.Run("goto River"); host.Run("action Action"); host.Run("frames 90");
            host.Run("goto HogPanDirtBox/BucketHolder"); host.Run("action Action"); host.Run("frames 150"); host.Run("wait 3");
            Assert.True(Num(host.Run("show HogPan/Sluice1/Sluice/Moss0 MinersMoss.GoldVolume")) > 0f && Num(host.Run("show Moss1 MinersMoss.GroundVolume")) > 0f);
            Assert.Equal(0f, Num(host.Run("show HogPanDirtBox HogPanDirtBox.PlaneVolume")));
        }
    }
}
