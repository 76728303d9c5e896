using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class MachineTests
    {
        // The world; its area streamer loads the claim additively (loaded by hand if no streamer does).
        static GameHost Claim(bool demo = true)
        {
            var host = new GameHost(TestData.NewFolder());
            MissionDemo.ShouldRunDemo = demo;   // false: the menu's free mode
            host.Start("Build_Stream_Main");
            // a returning player who ticked "don't show again" on the DigTube welcome window
            GoldDigger.GameStateManager.Instance.ToggleWindows.Add((int)GoldDigger.TogglablePanel.WindowType.DigTube);
            host.Run("frames 60");
            if (GameObject.Find("Pickup") == null)
            {
                SceneManager.LoadSceneAsync("ALLOTMENT I", LoadSceneMode.Additive);
                host.Run("frames 3");
            }
            return host;
        }

        static GameHost InPickup()
        {
            var host = Claim();
            host.Run("goto Pickup/Door");
            host.Run("action Action");
            host.Run("frames 70");
            return host;
        }

        [Fact]
        public void EnterCycleCamerasAndLeaveThePickup()
        {
            var host = InPickup();
            Assert.Contains("= InMachineCabin", host.Run("show Pickup Pickup.EnterVehicle.MyPlayerState"));
            Assert.Contains("inactive", host.Run("show Player"));
            host.Run("action Camera");
            Assert.Contains("= True", host.Run("show Main Camera SmoothFollowDriver.enabled"));
            host.Run("action Camera");
            Assert.Contains("= InMachineOrbit", host.Run("show Pickup Pickup.EnterVehicle.MyPlayerState"));
            host.Run("action Camera Cabin");
            host.Run("action Action");
            host.Run("frames 70");
            Assert.Contains("= FreeWalk", host.Run("show Pickup Pickup.EnterVehicle.MyPlayerState"));
            Assert.Contains("= False", host.Run("show Pickup Pickup.IsDriven"));
            Assert.Contains("Player: active", host.Run("show Player"));
        }

        [Fact]
        public void StartEngineDriveUseFuelAndSwitchLightsAndDiff()
        {
            var host = InPickup();
            host.Run("action Engine");
            host.Run("frames 60");
            Assert.Contains("= True", host.Run("show Pickup Pickup.IsEngineStarted"));
            host.Run("action Handbrake");
            host.Run("hold Vertical");
            host.Run("frames 120");
            Assert.Contains("= 1", host.Run("show Pickup Pickup.Gear"));
            Assert.DoesNotContain("\"00.0\"", host.Run("show Pickup/Dashboard/Velocity Text.text"));
            Assert.True(GameObject.Find("Pickup").transform.position.z > 32f);
            Assert.True(GameObject.Find("Pickup").GetComponent<Pickup>().Fuel.FuelCurrentCapacity < 40f);
            host.Run("action Action");
            Assert.Contains("Stop the machine first.", host.Run("show PDA/Messages"));
            host.Run("release Vertical");
            host.Run("action Lights");
            host.Run("action LockDiff");
            Assert.Contains("= True", host.Run("show Pickup Pickup.Lights.SwitchedOn"));
            Assert.Contains("= Locked", host.Run("show Pickup VPVehicleController.differential.type"));
        }

        [Fact] // no battery, no start; a flipped machine goes back to its last good place
        public void NoBatteryNoStartAndFlipRespawns()
        {
            var host = InPickup();
            GameHost.FindPath("Pickup/Battery").SetActive(false);
            host.Run("action Engine");
            Assert.Contains("The battery is flat.", host.Run("show PDA/Messages"));
            Assert.Contains("= False", host.Run("show Pickup Pickup.IsEngineStarted"));
            var pickup = GameObject.Find("Pickup").transform;
            pickup.rotation = Quaternion.Euler(180f, 0f, 0f);
            host.Run("frames 2");
            Assert.True(pickup.up.y > 0.9f);
        }

        [Fact] // an empty tank, no start
        public void EmptyTankNoStart()
        {
            var host = InPickup();
            GameObject.Find("Pickup").GetComponent<Pickup>().Fuel.FuelCurrentCapacity = 0f;
            host.Run("action Engine");
            host.Run("frames 40");
            Assert.Contains("Out of fuel.", host.Run("show PDA/Messages"));
            Assert.Contains("= False", host.Run("show Pickup Pickup.IsEngineStarted"));
        }

        [Fact]
        public void HitchAndUnhitchTheTrailer()
        {
            var host = Claim();
            Assert.Contains("= True", host.Run("show Pickup Pickup.CanConnectHook"));
            host.Run("goto Trailer/Drawbar");
            host.Run("action Action");
            host.Run("frames 70");
            Assert.Contains("= Trailer", host.Run("show Pickup Pickup.ConnectedTrailer"));
            Assert.Contains("= Pickup", host.Run("show Trailer ConfigurableJoint.connectedBody"));
            host.Run("action Action");
            Assert.Contains("= False", host.Run("show Trailer/Hook TrailerHook.IsConnected"));
            Assert.Contains("= null", host.Run("show Pickup Pickup.ConnectedTrailer"));
            host.Run("action Action"); // hitched again and let go while the drawbar is still being pulled in
            host.Run("frames 10");
            host.Run("action Action");
            host.Run("frames 70");
            Assert.Contains("= False", host.Run("show Pickup Rigidbody.isKinematic"));
        }

        [Fact] // lights drain the battery; a worn-out fuel filter stops the engine
        public void PartsWearAndABrokenFilterStopsTheEngine()
        {
            var host = InPickup();
            host.Run("action Lights");
            host.Run("frames 60");
            var battery = GameHost.FindPath("Pickup/Battery").GetComponent<CheckAndRepair>();
            Assert.True(battery.CurrLifetime < battery.MaxLifetime);
            host.Run("action Engine");
            host.Run("frames 40");
            Assert.Contains("= True", host.Run("show Pickup Pickup.IsEngineStarted"));
            var filter = GameHost.FindPath("Pickup/FuelFilter").GetComponent<CheckAndRepair>();
            Assert.True(filter.CurrLifetime < filter.MaxLifetime);
            filter.Durability = filter.RandomDestructionAt + 0.2f / filter.MaxLifetime; // a part near the end of its life
            host.Run("frames 30");
            Assert.True(filter.IsDestroyed);
            Assert.Contains("= False", host.Run("show Pickup Pickup.IsEngineStarted"));
        }

        [Fact] // the stick follows its joystick axis while the engine runs; Machine Mode swaps to the operator seat
        public void ExcavatorArmFollowsItsAxis()
        {
            var host = Claim();
            host.Run("goto Koparka/Door");
            host.Run("action Action");
            host.Run("frames 70");
            host.Run("axis Machine Axis 1 1");
            Assert.Contains("(0.0, 0.0, 0.0, 1.0)", host.Run("show Koparka/Swing/Boom/Stick ConfigurableJoint.targetRotation"));
            host.Run("action Engine");
            host.Run("frames 60");
            host.Run("axis Machine Axis 1 0");
            var stick = GameHost.FindPath("Koparka/Swing/Boom/Stick").GetComponent<ConfigurableJoint>();
            Assert.InRange(stick.targetRotation.eulerAngles.x, 9f, 11f); // 20 deg/s for half a second
            Assert.Equal(Quaternion.identity, GameHost.FindPath("Koparka/Swing/Boom").GetComponent<ConfigurableJoint>().targetRotation);
            host.Run("action Machine Mode");
            Assert.Contains("= Operator", host.Run("show Koparka Koparka.MySteeringMode"));
        }

        [Fact] // the bucket, in the claim's ground, fills with dirt and gold while it moves and the boom works
        public void ExcavatorBucketDigsTheClaim()
        {
            var host = Claim();
            host.Run("goto Koparka/Door");
            host.Run("action Action");
            host.Run("frames 70");
            host.Run("action Engine");
            host.Run("frames 60");
            host.Run("action Handbrake");
            host.Run("hold Vertical");
            host.Run("frames 30");
            Assert.Contains("= 0", host.Run("show Koparka Koparka.Digging._currShovelTotalVolume")); // the boom stands still
            host.Run("axis Machine Axis 2 -1"); // the boom lowers the bucket into the ground
            host.Run("frames 60");
            var digging = GameObject.Find("Koparka").GetComponent<Koparka>().Digging;
            Assert.InRange(digging._currShovelTotalVolume, 0.1f, 2f);
            Assert.True(digging._currGold > 0f);
            Assert.Contains("Terrain_Allotment_01", host.Run("show Koparka Koparka.Digging._goldDigger"));
        }

        [Fact] // lower the piston and drill down to the bottom: a gold sample is recorded; the handbrake stays on till the drill is stowed
        public void DozerDrillsAGoldSample()
        {
            var host = Claim();
            host.Run("goto Dozer/Door");
            host.Run("action Action");
            host.Run("frames 70");
            host.Run("action Engine");
            host.Run("frames 60");
            host.Run("axis Machine Axis 1 -1");
            host.Run("frames 200");
            host.Run("axis Machine Axis 1 0");
            Assert.Contains("= 0", host.Run("show Dozer Doozer_D6H_Drill.Drill._PistonOffset"));
            Assert.Contains("= [GoldTerrainDigger+GoldDrillData]", host.Run("show Terrain_Allotment_01 GoldTerrainDigger.GoldDrillPoints"));
            host.Run("action Handbrake");
            Assert.Contains("Set the drill in the safe position first.", host.Run("show PDA/Messages"));
            Assert.Contains("= True", host.Run("show Dozer Doozer_D6H_Drill.HandbrakeOn"));
        }

        [Fact] // the excavator digs, swings over the parked truck and tips its bucket into the bed; the truck hauls it, turning on its articulation, and tips it out
        public void ExcavatorLoadsTheDumpTruckWhichHaulsTurnsAndTips()
        {
            var host = Claim();
            foreach (var c in new[] { "goto Koparka/Door", "action Action", "frames 70", "action Engine", "frames 60", "action Handbrake",
                "axis Machine Axis 2 -1", "frames 60", "axis Machine Axis 2 1", "frames 100", "axis Machine Axis 2 0", "axis Machine Axis 3 1", "frames 270", "axis Machine Axis 3 0",
                "axis Machine Axis 2 1", "frames 100", "axis Machine Axis 2 0", "axis Machine Axis 4 1", "frames 330", "axis Machine Axis 4 0", "frames 30", "action Action", "frames 70" })
                host.Run(c);
            var truck = GameObject.Find("DumpTruck").GetComponent<GoldDigger.DumpTruck>();
            float load = truck.Digging._currShovelTotalVolume;
            Assert.True(load > 0.3f);
            var start = truck.transform.position;
            foreach (var c in new[] { "goto DumpTruck/Door", "action Action", "frames 70", "action Engine", "frames 60", "action Handbrake",
                "axis Horizontal 1", "hold Vertical", "frames 90", "release Vertical", "axis Horizontal 0" })
                host.Run(c);
            Assert.True((truck.transform.position - start).magnitude > 2f);
            Assert.InRange(truck.transform.eulerAngles.y, 10f, 180f); // turned right
            Assert.Equal(load, truck.Digging._currShovelTotalVolume);
            int before = Object.FindObjectsOfType<VirtualVolumeDirt>().Length;
            host.Run("axis Machine Axis 1 -1");
            host.Run("frames 120");
            host.Run("axis Machine Axis 1 0");
            host.Run("frames 120");
            Assert.InRange(truck.Digging._currShovelTotalVolume, 0f, load - 0.1f);
            Assert.True(Object.FindObjectsOfType<VirtualVolumeDirt>().Length > before);
        }

        [Fact] // the excavator digs, swings over the Frankenstein's hopper and tips its load in; the belt, switched on from the cabin, feeds it on in 0.05 loads
        public void FrankensteinBeltFeedsDirtFromItsHopper()
        {
            var host = Claim();
            foreach (var c in new[] { "goto Koparka/Door", "action Action", "frames 70", "action Engine", "frames 60", "action Handbrake",
                "axis Machine Axis 2 -1", "frames 60", "axis Machine Axis 2 1", "frames 100", "axis Machine Axis 2 0", "axis Machine Axis 3 -1", "frames 270", "axis Machine Axis 3 0",
                "axis Machine Axis 2 1", "frames 100", "axis Machine Axis 2 0", "axis Machine Axis 4 1", "frames 330", "axis Machine Axis 4 0", "frames 30", "action Action", "frames 70" })
                host.Run(c);
            var belt = GameObject.Find("Frankenstein").GetComponentInChildren<GoldDigger.FrankensteinBelt>();
            float load = belt.DirtVolume;
            Assert.True(load > 0.3f && belt.GoldVolume > 0f);
            foreach (var c in new[] { "goto Frankenstein/Door", "action Action", "frames 70", "action Engine", "frames 60", "axis Machine Axis 1 1", "frames 60", "axis Machine Axis 1 0" })
                host.Run(c);
            Assert.True(GameHost.FindPath("Frankenstein/Part1").transform.localEulerAngles.z > 300f); // Part1 tilts
            host.Run("axis Machine Axis 4 1");
            host.Run("axis Machine Axis 4 0");
            Assert.Contains("= True", host.Run("show Frankenstein/Belt FrankensteinBelt.IsEnabled"));
            host.Run("frames 60");
            Assert.InRange(belt.DirtVolume, 0f, load - 0.2f);
            Assert.True(belt.CurrentObjects.Count > 0);
        }

        [Fact] // the on/off lever runs the dredge's bucket chain; the buckets in the claim's ground dig dirt; the down lever lowers it
        public void DredgeBucketChainDigs()
        {
            var host = Claim();
            host.Run("goto DredgeRig/OnOffLever");
            host.Run("action Action");
            host.Run("frames 60");
            Assert.Contains("= 1", host.Run("show BucketChain DredgeBucket.TrackAngularSpeed"));
            var dredge = GameObject.Find("BucketChain").GetComponent<DredgeBucket>();
            Assert.True(System.Linq.Enumerable.Sum(dredge.MyDiggings, d => d._currShovelTotalVolume) > 0f);
            host.Run("goto DredgeRig/DownLever");
            host.Run("action Action");
            host.Run("frames 30");
            Assert.True(dredge.GetComponent<HingeJoint>().spring.targetPosition > 0f);
            host.Run("goto DredgeRig/OnOffLever");
            host.Run("action Action");
            Assert.Contains("= 0", host.Run("show BucketChain DredgeBucket.TrackAngularSpeed"));
        }

        [Fact] // cargo on the transport bed is fixed to the pickup while someone drives, and let go on leaving
        public void TransportBedHoldsCargoWhileDriving()
        {
            var host = InPickup();
            Assert.Contains("= True", host.Run("show Pickup/TransportBed TransportBed.ObjectsFreezed"));
            Assert.Contains("= Pickup", host.Run("show Crate FixedJoint.connectedBody"));
            Assert.Contains("unfreeze: Crate", host.Run("action Action"));
            host.Run("frames 2");
            Assert.Contains("= False", host.Run("show Pickup/TransportBed TransportBed.ObjectsFreezed"));
            Assert.DoesNotContain("FixedJoint", host.Run("show Crate"));
        }

        [Fact] // the wheel loader drives in gear 1, steers on its articulation and raises its arm (in free mode: the demo wears its fuel filter)
        public void LoaderDrivesSteersAndRaisesItsArm()
        {
            var host = Claim(false);
            host.Run("goto Loader/Door");
            host.Run("action Action");
            host.Run("frames 70");
            host.Run("action Engine");
            host.Run("wait 1");
            host.Run("action Handbrake");
            host.Run("axis Machine Axis 1 1");
            host.Run("axis Horizontal 1");
            host.Run("hold Vertical");
            host.Run("wait 2");
            Assert.Contains("= 1", host.Run("show Loader Ladowarka.Gear"));
            Assert.True(GameObject.Find("Loader").transform.position.z > 47f);
            Assert.Contains("= 40", host.Run("show Loader/LoaderArm AnimatedJoint.Angle")); // up to its limit
            Assert.True(GameHost.FindPath("Loader/FrontSteer").GetComponent<AnimatedJoint>().Angle > 10f);
            Assert.Contains("= 1", host.Run("show Loader Ladowarka.Steer"));
        }

        [Fact] // the boom lowered while driving fills the bucket, raised lifts it out of the ground; tipped with its axis: the dirt slides out as a lump carrying gold
        public void ExcavatorDumpsItsBucket()
        {
            var host = Claim();
            foreach (var c in new[] { "goto Koparka/Door", "action Action", "frames 70", "action Engine", "frames 60", "action Handbrake", "hold Vertical", "frames 30",
                "axis Machine Axis 2 -1", "frames 60", "axis Machine Axis 2 0", "release Vertical" })
                host.Run(c);
            float low = GameHost.FindPath("Koparka/Swing/Boom/Stick/Bucket").transform.position.y;
            foreach (var c in new[] { "axis Machine Axis 2 1", "frames 60", "axis Machine Axis 2 0" })
                host.Run(c);
            Assert.True(GameHost.FindPath("Koparka/Swing/Boom/Stick/Bucket").transform.position.y > low + 1f); // the boom lifts the bucket out
            var digging = GameObject.Find("Koparka").GetComponent<Koparka>().Digging;
            float full = digging._currShovelTotalVolume;
            Assert.True(full > 1.5f);
            Assert.Null(Object.FindObjectOfType<VirtualVolumeDirt>());
            host.Run("axis Machine Axis 4 1");
            host.Run("frames 200");
            host.Run("axis Machine Axis 4 0");
            host.Run("frames 60");
            var lump = Object.FindObjectOfType<VirtualVolumeDirt>();
            Assert.True(digging._currShovelTotalVolume < 1f && lump.DirtVolume > 0f && lump.Gold > 0f);
        }

        [Fact] // the dozer's blade, driven into the claim, carries a heap of soil before it; none while it stands
        public void DozerBladePushesSoil()
        {
            var host = Claim();
            foreach (var c in new[] { "goto BladeDozer/Door", "action Action", "frames 70", "action Engine", "frames 60", "action Handbrake", "frames 30" })
                host.Run(c);
            Assert.Contains("= 0", host.Run("show BladeDozer Doozer_D6H.PushingDirt._currShovelVolume"));
            host.Run("hold Vertical");
            host.Run("wait 2");
            Assert.Contains("Terrain_Allotment_01", host.Run("show BladeDozer Doozer_D6H.PushingDirt._goldDigger"));
            Assert.InRange(GameObject.Find("BladeDozer").GetComponent<Doozer_D6H>().PushingDirt._currShovelVolume, 0.3f, 3f);
        }

        [Fact] // the car jack set under the pickup's holder is pumped up with Action and let down with ToolAction2, only with the wheel in place
        public void CarJackLiftsThePickupAndLetsDownOnlyWithItsWheel()
        {
            var host = Claim();
            foreach (var c in new[] { "goto Pickup/CarJackHolder", "look CarJack", "action Action", "frames 5", "look Pickup/CarJackHolder", "action Action", "frames 40" })
                host.Run(c);
            Assert.Contains("= CarJackHolder", host.Run("show CarJack CarJack.MyHolder"));
            Assert.Contains("= Pickup", host.Run("show CarJack/UpBox ConfigurableJoint.connectedBody"));
            foreach (var c in new[] { "look CarJack/JackHandle", "hold Action", "wait 3", "release Action" })
                host.Run(c);
            var jack = GameObject.Find("CarJack").GetComponent<GoldDigger.CarJack>();
            Assert.InRange(jack.InterpolateProgress, 0.7f, 0.9f);
            Assert.True(jack.UpBox.localPosition.z > 0.25f);
            var tyre = GameHost.FindPath("Pickup/Wheel_RL/Tyre_RL");
            tyre.SetActive(false); // the wheel taken off
            foreach (var c in new[] { "hold ToolAction2", "wait 1", "release ToolAction2" })
                host.Run(c);
            Assert.InRange(jack.InterpolateProgress, 0.7f, 0.9f);
            tyre.SetActive(true);
            foreach (var c in new[] { "hold ToolAction2", "wait 3", "release ToolAction2" })
                host.Run(c);
            Assert.Equal(0f, jack.InterpolateProgress);
        }

        [Fact] // the excavator's winch rope (Pick) hooks a boulder in reach of its bucket by its nearest anchor, and lets it go
        public void WinchRopeHooksABoulderAndLetsGo()
        {
            var host = Claim();
            foreach (var c in new[] { "goto Koparka/Door", "action Action", "frames 70", "action Engine", "frames 60", "action Handbrake", "hold Vertical", "frames 90", "release Vertical" })
                host.Run(c);
            Assert.Contains("= Boulder", host.Run("show Koparka Koparka.PickBody.CloseObject"));
            host.Run("action Pick");
            Assert.Contains("= Koparka", host.Run("show Boulder ConfigurableJoint.connectedBody"));
            Assert.Contains("= [True, False]", host.Run("show Boulder RopeAnchors.Taken"));
            Assert.Contains("WinchRope(Clone)", host.Run("tree Boulder"));
            host.Run("action Pick");
            host.Run("frames 2");
            Assert.DoesNotContain("ConfigurableJoint", host.Run("show Boulder"));
            Assert.Contains("= [False, False]", host.Run("show Boulder RopeAnchors.Taken"));
        }
    }
}
