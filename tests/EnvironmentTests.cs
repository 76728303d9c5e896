using Host;
using Xunit;

namespace Tests
{
    public class EnvironmentTests
    {
        static GameHost World()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start("Build_Stream_Main");
            foreach (var c in new[] { "frames 120", "key Return", "frames 60", "click Back", "click Continue", "frames 90" })
                host.Run(c); // accept the welcome window, leave the DigTube page, continue
            return host;
        }

        [Fact]
        public void ClockRunsLightFollowsCurvesAndWeatherChangesToForecast()
        {
            var host = World();
            Assert.Contains("= 0.9", host.Run("show EGSpace/Sun Light.intensity"));
            var log = host.Run("wait 32");
            Assert.Contains("next weather is:", log);
            Assert.Contains("= 8", host.Run("show EG EGEngine.TimeModule.InGameClockHour"));
            Assert.Contains("= Day", host.Run("show EG EGEngine.LoadedPreset.currentDayPhase"));
            Assert.Contains("\"08:2", host.Run("show HUD HUD.MyWeatherPanel.Hour.text"));
            Assert.Contains("\"Temp: 23°C\"", host.Run("show HUD HUD.MyWeatherPanel.Temperature.text"));
            Assert.Contains("MyWeatherPanel/SunCloud: active", host.Run("show HUD/MyWeatherPanel/SunCloud"));
            Assert.Contains("\"PartlyCloudy\"", host.Run("show EGGUI/WeatherNow Text.text"));
        }

        [Fact]
        public void StormBringsRainThatFillsThePondAndEditorPausesTheDay()
        {
            var host = World();
            host.Run("option Weather_Conditions Storm");
            host.Run("wait 5");
            Assert.Matches("= (LightRain|RainShowers)", host.Run("show ElementsGator ElementsGator.CurrentPrecipitation"));
            Assert.Contains("= 60", host.Run("show Pond Pond.ItsRainy"));
            host.Run("click EGGUI/PlayPause");
            Assert.Contains("= False", host.Run("show EG EGEngine.LoadedPreset.DayNightCycle"));
        }

        // Nothing in the PC game calls the console plumbing: the test does, with the engine running.
        [Fact]
        public void ConsolePlumbingOnAPcKeepsPrefsAndGrantsNoLicence()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start();
            MultiplatformPlayerPrefs.Initialize();
            host.Run("frames 1");
            MultiplatformPlayerPrefs.SetInt("LAST_CLAIM", 3);
            MultiplatformPlayerPrefs.Save();
            Assert.Equal(3, UnityEngine.PlayerPrefs.GetInt("LAST_CLAIM"));
            var answers = new System.Collections.Generic.List<bool>();
            XboxLicenseManager.CheckContentLicense("GOLD", (ok, id) => answers.Add(ok));
            XboxLicenseManager.CheckContentLicense("GOLD", (ok, id) => answers.Add(ok));
            Assert.DoesNotContain(true, answers);
            Assert.False(XboxLicenseManager.HasCachedLicenseForProduct("GOLD"));
            Assert.Equal(-1, PS4PrimaryUser.Id);
            Assert.False(PS4LifecycleManager.Instance.IsRunningInBackground);
            Assert.False(new SaveSystem.PS4SaveManager().IsBusy());
        }

        [Fact]
        public void LegacyGatorRunsItsClockWindAndGui()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start("EnvironmentGatorDemo");
            host.Run("wait 5");
            host.Run("key G");
            host.Run("click TimeHookUp"); // the window's hook-up slider stands at 12
            host.Run("wait 2");
            Assert.Contains("= 12", host.Run("show EnvironmentGator EnvG_GUI.hr"));
            Assert.Contains("= AfterNoon", host.Run("show EnvironmentGator EnvironmentGator._tod"));
            Assert.Matches(@"= 0\.[5-9]", host.Run("show Sun Light.intensity"));
            Assert.Matches(@"= [1-4]\d\s*$", host.Run("show EnvironmentGator EnvG_GUI.temperature")); // summer
            Assert.Contains("= 0.3", host.Run("show EGWindZone WindZone.windMain"));
        }

        [Fact]
        public void TerrainOutOfViewIsCulledAndWalkingToTownStreamsItIn()
        {
            var host = World();
            Assert.Contains("= False", host.Run("show AreaStreamers/Town AreaStreamer.loaded"));
            Assert.Contains("= True", host.Run("show Tile_Ahead MeshRenderer.enabled"));
            Assert.Contains("= False", host.Run("show Tile_Behind MeshRenderer.enabled")); // out of view and of shadow range
            Assert.Matches("LastTimeUpdate = [1-9]", host.Run("show AreaStreamers/ALLOTMENT I/Probe BakeReflectionProbes.LastTimeUpdate"));
            host.Run("goto AreaStreamers/Town");
            host.Run("wait 3");
            Assert.Contains("= True", host.Run("show AreaStreamers/Town AreaStreamer.loaded"));
            Assert.Contains("= True", host.Run("show AreaStreamers/ALLOTMENT I AreaStreamer.loaded"));
        }

        // The SRDebugger options panel's part is the host's option command.
        [Fact]
        public void DebugOptionsSetHourAndWeatherCheatKeysStayLockedHudToggles()
        {
            var host = World();
            host.Run("option Hour 20");
            Assert.Contains("= 20", host.Run("show EG EGEngine.TimeModule.InGameClockHour"));
            Assert.Contains("= Evening", host.Run("show EG EGEngine.LoadedPreset.currentDayPhase"));
            host.Run("option Hour 23.9");
            host.Run("wait 9");
            Assert.Contains("= 0", host.Run("show EG EGEngine.TimeModule.InGameClockHour"));
            Assert.Contains("\"00:0", host.Run("show HUD HUD.MyWeatherPanel.Hour.text"));
            Assert.Contains("= 1", host.Run("show EG EGEngine.TimeModule._daysCount"));
            host.Run("option TimeStatic true"); // heard by the (disabled) SeasonController
            Assert.Contains("= False", host.Run("show EG EGEngine.LoadedPreset.DayNightCycle"));
            Assert.Contains("= Static", host.Run("show EG EGEngine.LoadedPreset.WeatherSimulationType"));
            host.Run("option TimeStatic false");
            host.Run("key Keypad4");
            Assert.Contains("\"Clear\"", host.Run("show EG EGEngine.LoadedPreset.WeatherNow.Name"));
            host.Run("action ToggleHUD");
            Assert.Contains("HUD: inactive", host.Run("show HUD"));
            host.Run("option WeatherEnabled false");
            Assert.Contains("EG: inactive", host.Run("show EG"));
        }

        [Fact]
        public void LegacyCloudFieldIsSetUpFromAtmosGator()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start("EnvironmentGatorDemo");
            host.Run("wait 10");
            Assert.Contains("= -180", host.Run("show ACF(Clone) ACF.StartYRotation")); // the field turned to the west wind
            Assert.Contains("= W", host.Run("show OverCast # 2 EGClouds._activeDirection"));
            Assert.Contains("= 2500", host.Run("show OverCast # 2 EGClouds.AlphaSpeed"));
            Assert.Contains("_TintColor, RGBA(1.000, 1.000, 1.000, 0.500)", host.Run("show OverCast # 2 MeshRenderer.material.m_Colors"));
        }

        [Fact]
        public void EditorPanelShowsAMoonFieldPausesTheDayToEditAndTheTimeBarSetsTheClock()
        {
            var host = World();
            host.Run("click EGGUI/Main Panel/Space");
            host.Run("click EGGUI/Editor Panel/ItemsFiltersPanel/Filter1");
            var fields = host.Run("show EGGUI/Editor Panel/ContainerTopContent");
            Assert.Contains("MoonScale", fields);
            Assert.DoesNotContain("SunScale", fields);
            host.Run("click MoonScale");
            Assert.Contains("\"0.25\"", host.Run("show EGGUI/Editor Panel/InputField/Placeholder Text.text"));
            host.Run("click EGGUI/Editor Panel/EditButton");
            Assert.Contains("= False", host.Run("show EG EGEngine.LoadedPreset.DayNightCycle"));
            Assert.Contains("= False", host.Run("show EGGUI/TimeBar Slider.interactable"));
            host.Run("click CANCEL");
            host.Run("slide EGGUI/TimeBar 18");
            Assert.Contains("= 18", host.Run("show EG EGEngine.TimeModule.InGameClockHour"));
            Assert.Contains("= Dusk", host.Run("show EG EGEngine.LoadedPreset.currentDayPhase"));
        }

        [Fact]
        public void TownTerrainJoinsItsNeighbourAndItsAreaPutsThePlayerInTown()
        {
            var host = World();
            Assert.Contains("= False", host.Run("show TownTerrain Terrain.enabled")); // its area group draws the mesh LOD instead
            Assert.Contains("= TownTerrain_East", host.Run("show TownTerrain Terrain.rightNeighbor"));
            Assert.Contains("= TownTerrain", host.Run("show TownTerrain_East Terrain.leftNeighbor"));
            host.Run("goto AreaStreamers/Town");
            host.Run("wait 3");
            Assert.Contains("\"Town\"", host.Run("show Player SaveMe.MySceneName"));
        }
    }
}
