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
        static GameHost World()
        {
            var host = new GameHost(TestData.NewFolder());
            MissionDemo.ShouldRunDemo = true;   // the menu's new-game choice (free mode clears it for the whole process)
            host.Start("Build_Stream_Main");
            // the welcome window, the DigTube page it opens, then back to the game
            foreach (var c in new[] { "frames 120", "key Return", "frames 60", "click Back", "frames 10", "click Continue", "frames 90" }) host.Run(c);
            return host;
        }

        static void Run(GameHost host, params string[] commands) { foreach (var c in commands) host.Run(c); }

        static string Stage(GameHost host) { return host.Run("show MissionDemo MissionDemo.Stage"); }

        [Fact] // the demo mission on the claim's own machines: enter the pickup and start it, walk to the claim and the water (markers),
        // pick up the panning bowl, pump water in, pick up the bucket of dirt and the pan, pan the gold out; then the mobile wash plant
        public void DemoMissionAdvancesOnPlayerEvents()
        {
            var host = World();
            Assert.Contains("= 1", Stage(host));
            Assert.Contains("\"Get in the pickup\"", host.Run("show HUD/ObjectiveText Text.text"));
            Assert.Contains("Drive to your claim", host.Run("show PDA/Messages"));
            var save = Path.Combine(Application.persistentDataPath, "Saves", "Default", "SmallDescription.txt");   // quick save on a stage change (on a thread)
            for (int i = 0; i < 200 && !File.Exists(save); i++) { System.Threading.Thread.Sleep(20); host.Run("frames 1"); }
            Assert.True(File.Exists(save));
            Run(host, "goto Pickup/Door", "action Action", "frames 90");
            Assert.Contains("= 2", Stage(host));
            Run(host, "action Engine", "frames 60");
            Assert.Contains("= 3", Stage(host));
            Assert.Contains("\"Drive to the marker on your claim\"", host.Run("show HUD/ObjectiveText Text.text"));
            Run(host, "action Action", "frames 90", "goto Allotment1Marker", "wait 1");
            Assert.Contains("= 5", Stage(host));
            Assert.Contains("Pan for gold", host.Run("show PDA/Messages"));
            Run(host, "goto NearWater", "wait 1");
            Assert.Contains("\"Pick up the panning system\"", host.Run("show HUD/ObjectiveText Text.text"));
            Run(host, "goto PanningSystem", "look PanningSystem", "frames 5", "action Action", "frames 60");
            Assert.Contains("= 7", Stage(host));
            Run(host, "look PanBucket", "frames 30", "action Action", "goto WaterPump/PumpSwitch", "hold Action", "release Action", "frames 30", "goto TentRiverMarker", "wait 1");
            Assert.Contains("= 9", Stage(host));
            Run(host, "action Item2", "goto GeologicalLayer", "hold ToolAction1", "frames 70", "release ToolAction1", "frames 60", "goto PanBucket/ShovelHolder", "action Action",
                "frames 90", "action Item2", "goto PanBucket", "action Action", "frames 60", "goto GoldPan/BucketHolder", "action Action", "frames 150");
            Assert.Contains("= 11", Stage(host));
            Run(host, "goto GoldPan", "action Action", "frames 30", "action Action", "frames 60", "goto PanningSystem/GoldPanHolder", "look PanningSystem/GoldPanHolder",
                "frames 5", "action Action", "frames 60");
            Assert.Contains("= 13", Stage(host));
            for (int i = 0; i < 2; i++) Run(host, "axis UpDown 1", "frames 60", "axis UpDown -1", "frames 60");
            for (int i = 0; i < 20; i++) Run(host, "axis Horizontal 1", "frames 20", "axis Horizontal -1", "frames 20");   // shake the dirt off the gold
            Run(host, "axis Horizontal 0", "axis UpDown 0", "action ChangeMode", "frames 10", "look GoldLump(Clone)", "action Action", "wait 3", "action ExitPanning", "wait 1");
            Assert.Contains("= 20", Stage(host));
            Assert.Contains("\"Back the pickup up to the mobile wash plant\"", host.Run("show HUD/ObjectiveText Text.text"));
            Assert.Contains("Bring the mobile wash plant", host.Run("show PDA/Messages"));
            // drive round the pad, back up to the plant's hook, get out, hitch it at its drawbar, get in and pull it onto its place, unhitch
            Run(host, "goto Pickup/Door", "action Action", "frames 70", "action Handbrake", "hold Vertical", "frames 90", "axis Horizontal -1", "frames 85", "axis Horizontal 0",
                "frames 712", "axis Horizontal 1", "frames 78", "release Vertical", "axis Horizontal 0", "frames 60", "axis Vertical -1", "frames 184", "axis Vertical 0", "frames 150");
            Assert.Contains("= 21", Stage(host));
            Run(host, "action Action", "frames 60", "goto MobileWashplant/Drawbar", "action Action", "frames 70");
            Assert.Contains("= 24", Stage(host));
            Run(host, "goto Pickup/Door", "action Action", "frames 70", "hold Vertical", "frames 120", "release Vertical", "frames 150");
            Assert.Contains("= 25", Stage(host));
            Run(host, "action Action", "frames 60", "goto MobileWashplant/Drawbar", "action Action", "frames 10");
            Assert.Contains("= 26", Stage(host));
            // in and out of the pickup, to the tent, pick up the generator, carry it to the pickup and drop it on the bed
            Run(host, "goto Pickup/Door", "action Action", "frames 70", "action Action", "frames 60", "goto TentMarker", "wait 1",
                "goto MobileGenerator", "look MobileGenerator", "frames 5", "action Action", "frames 30");
            Assert.Contains("\"Put the generator on the pickup's bed\"", host.Run("show HUD/ObjectiveText Text.text"));
            Run(host, "look Pickup/TransportBed", "axis Vertical 1", "wait 14.6", "axis Vertical 0", "look Pickup/TransportBed", "frames 10", "action Action", "frames 120");
            Assert.Contains("= 31", Stage(host));
        }

        [Fact] // a marker of a later objective stays hidden: walking there changes nothing
        public void MarkerOfALaterObjectiveIsIgnored()
        {
            var host = World();
            Assert.Contains("inactive", host.Run("show Allotment1Marker"));
            host.Run("goto Allotment1Marker");
            host.Run("wait 1");
            Assert.Contains("= 1", Stage(host));
            Assert.Contains("= 2", host.Run("show PDA PDAManager.DiaryMessages.Count"));
        }

        // the debug panel's stage jump (SROptions.CurrentObjective) brings the demo to the objective under test
        static void Jump(GameHost host, int stage)
        {
            Run(host, "option CurrentObjective " + stage, "frames 5");
            Assert.Contains("= " + stage, Stage(host));
        }

        [Fact] // stage 60 "Put the end of the hose in the water": a hose laid from the pump, its end dropped into the creek (RopeInWater)
        public void HoseEndDroppedInTheWaterPassesItsObjective()
        {
            var host = World();
            Jump(host, 60);
            Run(host, "goto WaterHose/Drum", "action Action", "goto RopePump/RopeSocket", "action Action", "frames 60",
                "look RopePumpHoseIn", "axis Vertical 1", "frames 110", "axis Vertical 0", "action Action", "frames 60");
            Assert.Contains("= 61", Stage(host));
        }

        // walks (`axis Vertical`, aiming on the way) up to `stop` m from the object at `path`, and aims at it
        static void WalkTo(GameHost host, string path, float stop = 1.4f)
        {
            for (int i = 0; i < 4; i++)
            {
                host.Run("look " + path);
                Vector3 from = Position(host, "Player"), to = Position(host, path);
                float d = Vector3.Distance(new Vector3(from.x, 0f, from.z), new Vector3(to.x, 0f, to.z));
                if (d <= stop + 0.3f) break;
                Run(host, "axis Vertical 1", "wait " + ((d - stop) / 3.2f).ToString(System.Globalization.CultureInfo.InvariantCulture), "axis Vertical 0", "frames 10");
            }
            Run(host, "look " + path, "frames 5");
        }
        // a rope's drum carried into the socket `from`, its end carried into `to`
        static void LayRope(GameHost host, string drum, string from, string to)
        {
            Run(host, "goto " + drum + "/Drum", "action Action", "frames 10");
            WalkTo(host, from);
            Run(host, "action Action", "frames 60");
            WalkTo(host, to);
            Run(host, "action Action", "frames 30");
        }
        static Vector3 Position(GameHost host, string path)
        {
            var v = System.Text.RegularExpressions.Regex.Match(host.Run("show " + path + " Transform.position"), @"\(([-\d.]+), ([-\d.]+), ([-\d.]+)\)").Groups;
            float F(int i) { return float.Parse(v[i].Value, System.Globalization.CultureInfo.InvariantCulture); }
            return new Vector3(F(1), F(2), F(3));
        }
        [Fact] // stages 58-61, the water station: the filter fitted in the big hose's filter place (WaterFilterIn), the hose's drum into the pump's
        // inlet (WaterRopeIn), its end into the creek (RopeInWater), a hose from the pump's outlet into the mobile wash plant (WaterStationConnectedToWahPlant)
        public void BigHoseWithItsFilterAndAHoseToTheWashPlantPassTheWaterObjectives()
        {
            var host = World();
            Jump(host, 57);
            Run(host, "goto WaterFilter", "look WaterFilter", "frames 30", "action Action", "frames 60");
            Assert.Contains("= 58", Stage(host));
            WalkTo(host, "WaterRopeFat/Drum/WaterFilterPlace/FilterHolder");
            Run(host, "action Action", "frames 30");
            Assert.Contains("= 59", Stage(host));
            Run(host, "goto WaterRopeFat/Drum", "action Action", "frames 10");
            WalkTo(host, "WaterPump/WaterBigSocketIn");
            Run(host, "action Action", "frames 60");
            Assert.Contains("= 60", Stage(host));
            Assert.Contains("Filter: active", host.Run("show WaterRopeFat/EndPlug/WaterFilterPlace/FilterHolder/Filter"));   // the filter on the hose's end
            Run(host, "look PumpHoseIn", "axis Vertical 1", "frames 110", "axis Vertical 0", "action Action", "frames 60");
            Assert.Contains("= 61", Stage(host));
            LayRope(host, "WaterHose", "WaterPump/WaterSmallSocket", "MobileWashplant/WaterSmallSocket");
            Assert.Contains("= 62", Stage(host));
        }
        [Fact] // stages 87-90 and 108, the magnetite separator: a thin cable from the generator and a hose from the pump into its sockets
        // (GeneratorConnectedToMagnetiteSeparator, WaterStationConnectedToMagnetiteSeparator), its buckets into its places (Bucket1/2InMagnetiteSeparator);
        // bucket 2 taken out is no longer the one it fills, put back it passes 108; a bucket dropped on the pickup's bed lies there
        public void CableHoseAndBucketsIntoTheSeparatorPassItsObjectives()
        {
            var host = World();
            Jump(host, 87);
            LayRope(host, "PowerCable", "MobileGenerator/SmallFemaleSocket", "MagnetiteSeparator/SmallFemaleSocket");
            Assert.Contains("= 88", Stage(host));
            LayRope(host, "WaterRopeThin2", "WaterPump/WaterSmallSocket2", "MagnetiteSeparator/WaterSmallSocket");
            Assert.Contains("= 89", Stage(host));
            Run(host, "goto SeparatorBucket1", "action Action", "frames 10", "look MagnetiteSeparator/Magnetite_Separator/Bucket_1", "frames 5", "action Action", "frames 30");
            Assert.Contains("= 90", Stage(host));
            Run(host, "goto SeparatorBucket2", "action Action", "frames 10", "look MagnetiteSeparator/Magnetite_Separator/Bucket_2", "frames 5", "action Action", "frames 30");
            Assert.Contains("= 91", Stage(host));
            Jump(host, 108);
            Run(host, "look SeparatorBucket2", "frames 5", "action Action", "frames 30");
            Assert.Contains("null", host.Run("show MagnetiteSeparator MagnetiteSeparator.Bucket2"));
            Assert.Contains("= 108", Stage(host));
            Run(host, "look MagnetiteSeparator/Magnetite_Separator/Bucket_2", "frames 5", "action Action", "frames 40");
            Assert.Contains("= 109", Stage(host));
            Run(host, "look SeparatorBucket2", "frames 5", "action Action", "frames 10");
            WalkTo(host, "Pickup/TransportBed", 1f);
            Run(host, "action Action", "frames 120");
            Assert.True(Vector3.Distance(Position(host, "SeparatorBucket2"), Position(host, "Pickup/TransportBed")) < 1f);   // on the bed, not on the ground
        }
        [Fact] // stages 130-134 and 139-140, the loader's fuel filter: its battery door opened (BatteryDoorOpen), the worn filter taken out of its holder
        // (LoaderFuelDetached), the spare picked (pick objective on MissionDemo.FuelFilter), fitted (LoaderFuelFilterRepair), the door shut (BatteryDoorClosed)
        public void LoaderFilterChangedBehindTheBatteryDoorThenItsBucketFilledAndTippedIntoTheWashPlant()
        {
            var host = World();
            Jump(host, 130);
            Run(host, "goto Loader/BatteryDoor", "action Action", "frames 10");
            Assert.Contains("= 131", Stage(host));
            Run(host, "goto Loader/FuelFilter", "look Loader/FuelFilter", "frames 5", "action Action", "frames 30");
            Assert.Contains("= 132", Stage(host));
            Run(host, "goto NewFuelFilter", "look NewFuelFilter", "frames 5", "action Action", "wait 1.5");   // the old filter dropped by the goto
            Assert.Contains("= 133", Stage(host));
            WalkTo(host, "Loader/FuelFilterHolder");
            Run(host, "action Action", "frames 30");
            Assert.Contains("= 134", Stage(host));
            Assert.Contains("= 36000", host.Run("show Loader/FuelFilter CheckAndRepair.CurrLifetime"));   // the new filter in place
            Run(host, "goto Loader/BatteryDoor", "action Action", "frames 10");
            Assert.Contains("= 135", Stage(host));
            // 139 "Fill the loader's bucket", 140 "Fill the mobile wash plant": in the loader, a left turn towards the claim, the arm lowered while driving
            // fills the bucket in its ground (LoaderShovelFull); raised, a right turn west to the wash plant, the bucket tipped over its hopper: the plant's
            // fill grows by the load's dirt (MobileWashplantFilled wants 40 % of MaxFill 15, four such loads as played from Host)
            Run(host, "wait 2");   // 135 shows its message, then goes on to 136
            Jump(host, 139);
            Run(host, "goto Loader/Door", "action Action", "frames 70", "action Engine", "frames 60", "action Handbrake", "hold Vertical", "frames 150",
                "axis Horizontal -1", "frames 44", "axis Horizontal 0", "frames 79", "axis Horizontal 1", "frames 44", "axis Horizontal 0", "wait 6.5",
                "axis Machine Axis 1 -1", "frames 44", "axis Machine Axis 1 0", "frames 30");
            Assert.Contains("= 140", Stage(host));
            Run(host, "axis Machine Axis 1 1", "axis Horizontal 1", "frames 41", "axis Horizontal 0", "axis Horizontal -1", "frames 41", "axis Horizontal 0",
                "axis Machine Axis 1 0", "wait 7.9", "release Vertical", "axis Vertical -1", "frames 25", "axis Vertical 0", "frames 30");
            Assert.Contains("= 2", host.Run("show Loader Ladowarka.Digging._currShovelTotalVolume"));
            Run(host, "axis Machine Axis 2 1", "wait 4.5", "axis Machine Axis 2 0", "frames 60");
            Assert.InRange(GoldTests.Num(host.Run("show MobileWashplant MobileWashplant.CurrentFill")), 1f, 2f);
            Assert.Contains("= 140", Stage(host));
        }
        [Fact] // stages 124-128, the loader filled from the fuel tank carried onto FuelTankPlace (121): the tank's nozzle taken (FuelPistolPicked),
        // into the loader's filler (FuelPistolInHolder), the loader filled (FillUpLoader), the nozzle out (FuelPistolDetached), hung back on the tank
        // (FuelPistolAttachedToFuelTank)
        public void TankNozzleFillsTheLoaderAndHangsBackPassTheFillObjectives()
        {
            var host = World();
            Jump(host, 121);
            Run(host, "goto QuestFuelTank", "look QuestFuelTank", "frames 5", "action Action", "frames 10",
                "hold Run", "look FuelTankPlace", "axis Vertical 1", "wait 4.2", "axis Vertical 0", "release Run");   // most of the 27 m run
            WalkTo(host, "FuelTankPlace", 1f);
            Run(host, "action Action", "frames 60");
            Assert.Contains("= 122", Stage(host));
            Jump(host, 124);
            Run(host, "goto Loader/FuelFiller", "goto FuleRope (1)/FixedNozzle", "look FuleRope (1)/FixedNozzle", "frames 5", "action Action", "frames 10");   // from the loader's side
            Assert.Contains("= 125", Stage(host));
            WalkTo(host, "Loader/FuelFiller");
            Run(host, "action Action", "frames 10");
            Assert.Contains("= 126", Stage(host));
            Run(host, "wait 22");   // 63 l at the nozzle's 3 l/s
            Assert.Contains("= 127", Stage(host));
            Run(host, "look TankNozzle", "frames 5", "action Action", "frames 10");
            Assert.Contains("= 128", Stage(host));
            WalkTo(host, "FuleRope (1)/NozzleHolder");
            Run(host, "action Action", "frames 10");
            Assert.Contains("= 129", Stage(host));
        }
        [Fact] // stages 113-118 and 122, the fuel tank's steel ropes: the excavator driven up beside the tank, each rope's coil picked up (113), hooked to a
        // hook on the shovel (ShovelRopeAttached), which lays the rope with its other end in hand, that end onto a hook of the tank (FuelTankConnected1..4);
        // from 122 the ropes' ends taken off the shovel (RopesDisconnected)
        public void SteelRopesFromTheShovelToTheTankPassTheFuelTankObjectives()
        {
            var host = World();
            Jump(host, 113);
            Run(host, "goto Koparka/Door", "action Action", "frames 70", "action Engine", "frames 60", "action Handbrake", "hold Vertical", "frames 740", "release Vertical",
                "frames 90", "action Handbrake", "frames 30", "action Action", "frames 90");
            const string shovel = "Koparka/Swing/Boom/Stick/Bucket/ShovelBox/Hooks/", tank = "QuestFuelTank/Hooks/";
            var ropes = new[] { ("Hook_1 (1)", "Hook_2", ""), ("Hook_1", "Hook_1", ""), ("Hook_2 (1)", "Hook_2 (1)", ""), ("Hook_2", "Hook_1 (1)", "NearFuelTank") };
            for (int i = 0; i < 4; i++)
            {
                var (onShovel, onTank, by) = ropes[i];
                var coil = "SteelRope" + (i + 1) + "/SteelRope" + (i + 1) + "Fixed";
                Run(host, "goto " + coil, "look " + coil, "frames 5", "action Action", "frames 10");
                WalkTo(host, shovel + onShovel + "/Holder");
                Run(host, "action Action", "frames 30");
                if (i == 0) Assert.Contains("= 115", Stage(host));   // picked (113), hooked to the shovel (114)
                if (by != "") WalkTo(host, by);
                WalkTo(host, tank + onTank + "/Holder");
                Run(host, "action Action", "frames 30");
                Assert.Contains("= " + (116 + i), Stage(host));
            }
            Jump(host, 122);
            for (int i = 1; i <= 4; i++)   // each end taken off its hook and dropped by the tank
                Run(host, "goto SteelRope" + i + "/PhysicObject/Hook_Up", "look SteelRope" + i + "/PhysicObject/Hook_Up", "frames 5", "action Action", "frames 10", "look QuestFuelTank", "frames 5", "action Action", "frames 10");
            Run(host, "frames 30");
            Assert.Contains("= 124", Stage(host));   // 123 is a message only
        }
        [Fact] // stages 42 "Put the bucket under the wash plant" and 92 "Take the full bucket from the wash plant": the bucket into and out of
        // the mobile wash plant's bucket place (BuckedConnectedToWashplant, BuckedDisconnectedFromWashplant)
        public void BucketPutUnderAndTakenFromTheWashPlantPassesItsObjectives()
        {
            var host = World();
            Jump(host, 42);
            Run(host, "goto MobileWashplantBucket", "action Action", "frames 30", "goto MobileWashplant/Bucket_1", "action Action", "frames 30");
            Assert.Contains("= 44", Stage(host));   // 43 is a message only
            Jump(host, 92);
            Run(host, "goto MobileWashplantBucket", "action Action", "frames 30");
            Assert.Contains("= 93", Stage(host));
        }

        [Fact] // stages 150 "Knock at the blacksmith's door" and 151 "Sell your gold to the blacksmith": the smith's window opened (it
        // pauses the game: the next objective shows once it is closed), then a deal (KnockBlacksmith, Blacksmith); the ore from the debug panel
        public void KnockingAtTheSmithAndSellingHimGoldPassItsObjectives()
        {
            var host = World();
            Run(host, "goto Town", "frames 120");
            Jump(host, 150);
            Run(host, "option Gold 100", "goto Blacksmith", "action Action", "frames 30", "click Smith/Body/Back", "frames 30");
            Assert.Contains("= 151", Stage(host));
            Run(host, "action Action", "frames 30", "hover Craft/MoreButton", "hold LeftMouseButton", "frames 30", "release LeftMouseButton",
                "click Craft/SubmitButton", "frames 30");
            Assert.Contains("= 152", Stage(host));
        }

        [Fact] // Steam is not running: the achievement of a deadly fall stores nothing
        public void DeathStoresNoAchievementWithoutSteam()
        {
            var host = World();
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

        [Fact] // logos, Screenplay main menu, new game, mission select, play → the mission level loads and its mission runs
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
