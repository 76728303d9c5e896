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
        static GameHost Claim()
        {
            var host = new GameHost(TestData.NewFolder());
            Engine.BeginBuild();
            host.Start("Build_Stream_Main");
            Engine.LoadScene("ALLOTMENT I", LoadSceneMode.Additive);
            Object.FindObjectOfType<Player>().Tools[0] = Scenes.ShovelTool();
            if (!Object.FindObjectOfType<InputManager>()) new GameObject("InputManager").AddComponent<InputManager>();
            Engine.EndBuild();
            host.Run("frames 2");
            host.Run("frames 30"); host.Run("key Return"); host.Run("frames 60");
            InputManager.UpdatePlayerState(); // what the start-up window's close would do (ShopGUI.HideBlur stops early in the world as built now)
            return host;
        }

        static float Num(string shown) { return float.Parse(shown.Substring(shown.LastIndexOf('=') + 1), System.Globalization.CultureInfo.InvariantCulture); }

        static string Dig(GameHost host) { return host.Run("action Item2") + host.Run("goto GeologicalLayer") + host.Run("hold ToolAction1") + host.Run("frames 70") + host.Run("release ToolAction1"); }

        [Fact]
        public void ShovelDigsOwnedClaimIntoDirtGoldAndMagnetiteAndThrowsAHeap()
        {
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
    
        [Fact] // J42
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

        [Fact] // J37
        public void ShovelThrowsDugDirtIntoTheBucket()
        {
            var host = Claim();
            Dig(host); host.Run("frames 60");
            host.Run("goto Bucket/ShovelHolder"); host.Run("action Action"); host.Run("frames 90");
            Assert.Equal(0f, Num(host.Run("show Shovel(Clone) Shovel.CurrentVolume")));
            Assert.True(Num(host.Run("show Bucket Bucket.MudVolume")) > 0f && Num(host.Run("show Bucket Bucket.Gold")) > 0f);
            Assert.True(Num(host.Run("show Bucket Bucket.MagnetiteVolume")) > 0f);
        }
    
        [Fact] // J41 (and J37: bucket filled at the river, carried, poured)
        public void BucketOfDirtAndRiverWaterPouredIntoThePoweredSeparatorSplitsGoldAndMagnetite()
        {
            var host = Claim();
            Dig(host); host.Run("frames 60");
            host.Run("goto Bucket/ShovelHolder"); host.Run("action Action"); host.Run("frames 90"); host.Run("action Item2");
            host.Run("goto MobileGenerator/OnOffSwitch"); host.Run("action Action");
            host.Run("goto Bucket"); host.Run("action Action"); host.Run("goto River"); host.Run("action Action"); host.Run("frames 90");
            Assert.True(Num(host.Run("show Bucket Bucket.WaterVolume")) > 14f);
            host.Run("goto MagnetiteSeparator/BucketHolder"); host.Run("action Action"); host.Run("frames 150");
            Assert.True(Num(host.Run("show MagnetiteSeparator MagnetiteSeparator.GoldInside")) > 0f && Num(host.Run("show MagnetiteSeparator MagnetiteSeparator.CurrentWater")) > 14f);
            host.Run("goto MobileGenerator"); host.Run("goto MagnetiteSeparator/SeparatorSwitch"); host.Run("hold Action"); host.Run("release Action"); host.Run("frames 60");
            Assert.Contains("True", host.Run("show MagnetiteSeparator MagnetiteSeparator.SwitchEnabled"));
            Assert.True(Num(host.Run("show SeparatorBucket2 Bucket.Gold")) > 0f && Num(host.Run("show SeparatorBucket1 Bucket.MagnetiteVolume")) > 0f);
        }
    }
}
