// Builder of the machines of ALLOTMENT I (helper "machines"): pickup with transport bed, trailer, excavator, drilling dozer,
// Frankenstein excavator with its belt, dredge bucket chain; their controllers, cameras, door, battery (blank placeholders for art).
using System.Collections.Generic;
using FMODUnity;
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;
using VehiclePhysics;

namespace Host
{
    public static partial class Scenes
    {
        static partial void AllotmentMachines()
        {
            var cam = Camera.main; // the cabin muffles sound through the main camera's low-pass filter (EnterVehicleController)
            if (cam && !cam.GetComponent<AudioLowPassFilter>()) cam.gameObject.AddComponent<AudioLowPassFilter>();
            var circle = Obj("CircleMenu");
            circle.AddComponent<Canvas>();
            circle.AddComponent<CanvasGroup>();
            circle.AddComponent<CircleMenu>();
            Obj("HydraulicsManager").AddComponent<HydraulicsManager>();
            Obj("RoadSurfaceManager").AddComponent<RoadSurfaceManager>();
            var pad = Obj("MachineYard");
            pad.transform.position = new Vector3(40f, -0.5f, 40f);
            pad.AddComponent<BoxCollider>().size = new Vector3(60f, 1f, 60f);
            var area = Obj("ClaimArea"); // the claim's area root, as the town's: a machine in it joins the claim's gameplay objects (kept in the world)
            area.layer = LayerMask.NameToLayer("Ignore Raycast");
            var areaBox = area.AddComponent<BoxCollider>();
            areaBox.size = new Vector3(300f, 1000f, 300f); areaBox.isTrigger = true;
            area.AddComponent<AreaObjectParentManage>();

            // the diggers stand on the claim's terrain (built just before by AllotmentGold), the rest beside it
            var claim = GameObject.FindWithTag("DynamicTerrain");
            var c = claim ? claim.transform.position + new Vector3(claim.GetComponent<Terrain>().terrainData.size.x / 2f, 10.6f, claim.GetComponent<Terrain>().terrainData.size.z / 2f) : new Vector3(0f, 0.6f, 0f);
            var pickup = MBody<Pickup>("Pickup", new Vector3(30f, 0.6f, 30f));
            pickup.Type = MachineType.Pickup;
            pickup.OutlineOnCanConnect = Obj("OutlineOnCanConnect", pickup.transform);
            var ball = Obj("PickupHook", pickup.transform);
            ball.transform.localPosition = new Vector3(0f, -0.2f, -3f); // under the hitch point Trailer pulls a drawbar to
            MTrigger(ball, 0.4f).AddComponent<PickupHook>();

            var koparka = MBody<Koparka>("Koparka", c + new Vector3(-10f, 0f, -10f));
            koparka.HasOperatorMode = true;
            Transform link = koparka.transform;
            var arms = new List<Backhoe>();
            foreach (var (part, axis) in new[] { ("Swing", "Machine Axis 3"), ("Boom", "Machine Axis 2"), ("Stick", "Machine Axis 1"), ("Bucket", "Machine Axis 4") })
            {
                var arm = Obj(part, link);
                arm.transform.localPosition = new Vector3(0f, part == "Swing" ? 1f : 0f, part == "Swing" ? 0f : 2f);
                arm.AddComponent<Rigidbody>().isKinematic = part == "Bucket"; // the bucket is animated (AnimatedJoint)
                if (part == "Bucket") MHinge(arm, -30f, 90f);
                else
                {
                    var joint = arm.AddComponent<ConfigurableJoint>();
                    joint.connectedBody = link.GetComponent<Rigidbody>();
                    joint.xMotion = joint.yMotion = joint.zMotion = ConfigurableJointMotion.Locked;
                    if (part == "Swing") { joint.axis = Vector3.up; joint.secondaryAxis = Vector3.forward; } // the swing turns about the vertical
                    joint.angularXDrive = new JointDrive { positionSpring = 1e6f, positionDamper = 1e4f, maximumForce = float.MaxValue };
                }
                arms.Add(new Backhoe { Arm = arm, Axis = axis, AngularSpeed = 20f });
                link = arm.transform;
            }
            koparka.ControledJoints.Arms = arms.ToArray();
            koparka.ControledJoints.Enabled = koparka.Digging.Enabled = true;
            MShovel(koparka.Digging, link, new Vector3(0f, -1.5f, 0f));
            RopeHooks(koparka.Digging.ShovelBoxCollider.transform, 0.5f, 0.3f, 0.5f);
            koparka.Digging._maxShovelVolume = 2f;
            koparka.LeftJoystick = Obj("LeftJoystick", koparka.transform).transform;
            koparka.RightJoystick = Obj("RightJoystick", koparka.transform).transform;
            koparka.LeftPedal = Obj("LeftPedal", koparka.transform).transform;
            koparka.RightPedal = Obj("RightPedal", koparka.transform).transform;

            var pick = koparka.PickBody; // the winch rope: Pick hooks a Pickable-tagged body in reach of the bucket to the machine
            pick.Enabled = true;
            koparka.gameObject.AddComponent<ForceForward>();
            pick.MyForceCollider = koparka.Digging.ShovelBoxCollider;
            var reach = MTrigger(Obj("RopeReach", link), 1.5f);
            reach.transform.localPosition = new Vector3(0f, -1.5f, 1f);
            pick.MyTriggerCollider = reach.AddComponent<ContactForwarder>().GetComponent<BoxCollider>();
            pick.RubberDetector = MTrigger(Obj("RubberDetector", link), 0.5f).GetComponent<BoxCollider>();
            pick.RopePrefab = UnityEngine.Engine.CreatePrefab("WinchRope");
            Obj("Rope Point Down", pick.RopePrefab.transform); Obj("Rope Point Up", pick.RopePrefab.transform);
            pick.Ropes = new[] { new RopeController { Anchor = MPoint("RopeAnchor", link, new Vector3(0f, -1f, 0f)) } };
            var boulder = Obj("Boulder");
            boulder.tag = "Pickable";
            boulder.transform.position = koparka.transform.position + new Vector3(0f, -0.3f, 9f);
            boulder.AddComponent<Rigidbody>();
            boulder.AddComponent<BoxCollider>().size = Vector3.one * 0.8f;
            boulder.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            boulder.AddComponent<RopeAnchors>().Anchors = new[] { MPoint("AnchorA", boulder.transform, Vector3.left * 0.4f), MPoint("AnchorB", boulder.transform, Vector3.right * 0.4f) };

            var dozer = MBody<Doozer_D6H_Drill>("Dozer", c + new Vector3(10f, 0f, -10f));
            dozer.LeftJoystick = Obj("LeftJoystick", dozer.transform).transform;
            dozer.RightJoystick = Obj("RightJoystick", dozer.transform).transform;
            dozer.LeftPedal = Obj("LeftPedal", dozer.transform).transform;
            dozer.RightPedal = Obj("RightPedal", dozer.transform).transform;
            var mast = Obj("DrillMast", dozer.transform);
            mast.transform.localPosition = new Vector3(0f, 0f, -2.5f);
            mast.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f); // the drill runs down the mast's z
            var drill = dozer.Drill;
            drill.Enabled = true;
            drill.DrillSystem = Obj("DrillSystem", mast.transform).transform;
            drill.DrillSystem.localPosition = new Vector3(0f, 0f, drill.DrillMaxUpDownPos);
            drill.DrillBit = Obj("DrillBit", drill.DrillSystem).transform;
            drill.DrillBox = MTrigger(drill.DrillBit.gameObject, 0.3f).GetComponent<BoxCollider>();
            drill.DrillBit.gameObject.AddComponent<ContactForwarder>();
            drill.Drill_Piston_Up = Obj("Drill_Piston_Up", mast.transform).transform;
            drill.TapeAxis = "Machine Axis 1";
            drill.DrillUp = "event:/Vehicles/Drill/Up"; drill.DrillDown = "event:/Vehicles/Drill/Down"; drill.Piston = "event:/Vehicles/Drill/Piston";
            drill.DrillUpDownSpeed = drill.PistonSpeed = 1f;
            drill.DrillRotationSpeed = 360f;
            drill._PistonOffset = 1f; // stowed for driving

            var bd = MBody<Doozer_D6H>("BladeDozer", c + new Vector3(0f, 0f, -20f)); // blade (Machine Axis 1) and ripper (Machine Axis 2)
            var blade = Obj("Blade", bd.transform);
            blade.transform.localPosition = new Vector3(0f, -0.6f, 2.5f);
            var ripper = Obj("Ripper", bd.transform);
            MHinge(blade, -20f, 20f); MHinge(ripper, -20f, 20f);
            bd.ControledJoints.Arms = new[] { new Backhoe { Arm = blade, Axis = "Machine Axis 1", AngularSpeed = 20f }, new Backhoe { Arm = ripper, Axis = "Machine Axis 2", AngularSpeed = 20f } };
            bd.ControledJoints.Enabled = bd.PushingDirt.Enabled = true;
            var push = bd.PushingDirt;
            push.BladesBoxCollider = MTrigger(blade, 1f).GetComponent<BoxCollider>();
            push.BladesBoxCollider.size = new Vector3(3f, 1f, 0.5f);
            var heap = MTrigger(Obj("HeapBox", blade.transform), 1f);
            heap.transform.localPosition = new Vector3(0f, 0.3f, 0.8f);
            (push.HeapBox = heap.GetComponent<BoxCollider>()).size = new Vector3(3f, 1f, 1f);
            heap.AddComponent<ContactForwarder>();
            push.ShovelPoint = MPoint("ShovelPoint", blade.transform, new Vector3(0f, -0.3f, 0f));
            push.ShovelAnchor = MPoint("ShovelAnchor", blade.transform, Vector3.zero);
            push.Anchor = MPoint("Anchor", bd.transform, Vector3.zero);
            push.TerrainProbe = MPoint("TerrainProbe", bd.transform, new Vector3(0f, -0.6f, 4f));
            (push.BigBox = Obj("BigBox", blade.transform).AddComponent<BoxCollider>()).size = new Vector3(6f, 2f, 6f);
            push.BigBox.enabled = false;
            push.DigScaleZ = 1f; // a scene value (the field's -1 default gives a negative depth)

            var fr = MBody<FrankensteinExcavator>("Frankenstein", c + new Vector3(-3.6f, 0f, -13f)); // its hopper under the excavator's swing
            fr.Part1 = Obj("Part1", fr.transform).transform;
            fr.Part1.localPosition = new Vector3(0f, 4f, 0f);
            fr.Part2 = Obj("Part2", fr.Part1).transform;
            fr.Part1Contact = MTrigger(Obj("Part1Contact", fr.Part1), 0.3f).AddComponent<ContactForwarder>();
            fr.Part2Contact = MTrigger(Obj("Part2Contact", fr.Part2), 0.3f).AddComponent<ContactForwarder>();
            fr.SoundPart1 = fr.Part1.gameObject.AddComponent<StudioEventEmitter>();
            fr.SoundPart2 = fr.Part2.gameObject.AddComponent<StudioEventEmitter>();
            fr.ControledJoints.Arms = new[] { new Backhoe { Arm = fr.Part1.gameObject, Axis = "Machine Axis 1" } }; // the body tilted by Part1Update; the cabin's dial reads its angle
            fr.ControledJoints.Enabled = true;
            var belt = Obj("Belt", fr.transform).AddComponent<FrankensteinBelt>();
            var hopper = Obj("Hopper", belt.transform);
            hopper.transform.localPosition = new Vector3(0f, 2f, 3f);
            belt.VolumeBox = MTrigger(hopper, 1.5f).AddComponent<ContactForwarder>();
            belt.Part1Transforms = new List<Transform> { Obj("P1a", fr.Part1).transform, Obj("P1b", fr.Part1).transform };
            belt.Part2Transforms = new List<Transform> { Obj("P2a", fr.Part2).transform, Obj("P2b", fr.Part2).transform };
            belt.Part1Transforms[1].localPosition = belt.Part2Transforms[1].localPosition = Vector3.up * 3f;
            belt.CurrentPath = new List<Transform> { belt.Part1Transforms[1], belt.Part2Transforms[0], belt.Part2Transforms[1] }; // as the editor's gizmo (UpdatePath) left it in the scene
            belt.BucketFill = MIndicator(Obj("BucketFill", belt.transform));
            belt.Part1VFX = Obj("Part1VFX", belt.transform);
            belt.Part2VFX = Obj("Part2VFX", belt.transform);
            belt.BeltSound = belt.gameObject.AddComponent<StudioEventEmitter>();
            belt.EngineSound = belt.gameObject.AddComponent<StudioEventEmitter>();
            belt.DirtInSound = hopper.AddComponent<StudioEventEmitter>();
            belt.MyFuel = Obj("FuelTank", belt.transform).AddComponent<FuelStationController>();
            belt.BeltMaterial = new Material(Shader.Find("Standard"));
            foreach (var n in new[] { "Belt1", "Belt2" })
            {
                var r = Obj(n, belt.transform).AddComponent<MeshRenderer>();
                r.sharedMaterials = new[] { belt.BeltMaterial, belt.BeltMaterial };
                if (n == "Belt1") belt.Belt1Renderer = r; else belt.Belt2Renderer = r;
            }
            belt.ObjectPrefabs = new List<GameObject> { UnityEngine.Engine.CreatePrefab("BeltLump") };
            belt.VirtualVolumePrefab = Resources.Load<GameObject>("Prefabs/VolumeDirt");
            belt.SpawnInterval = new Vector2(0.1f, 0.2f);

            var truck = MBody<DumpTruck>("DumpTruck", c + new Vector3(-16.5f, 0f, -10f)); // parked for loading, beside the excavator's swing
            MArticulated(truck);
            truck.SteerSpeed = 20f;
            truck.BedTrunk = Obj("BedTrunk", truck.transform).transform;
            var bedT = Obj("Bed", truck.transform);
            bedT.transform.localPosition = new Vector3(0f, 1f, -1.5f); // hinged at the back
            var bedJoint = MHinge(bedT, -50f, 0f);
            truck.Bed = bedT.transform;
            truck.ControledJoints.Enabled = truck.Digging.Enabled = true;
            truck.ControledJoints.Arms = new[] { new Backhoe { Arm = bedT, Axis = "Machine Axis 1", AngularSpeed = 20f } };
            var bedBox = Obj("BedBox", bedT.transform);
            bedBox.transform.localPosition = new Vector3(0f, 0.5f, 1.5f);
            var box3 = MTrigger(bedBox, 1f).GetComponent<BoxCollider>();
            box3.size = new Vector3(2f, 1f, 3f);
            var forward = bedBox.AddComponent<ContactForwarder>();
            truck.Digging.ShovelBoxCollider = truck.Digging.BladesBoxCollider = box3;
            truck.Digging._maxShovelVolume = 4f;
            truck.Digging.ShovelEmitterThrow = bedBox.AddComponent<StudioEventEmitter>();
            var dirt = Obj("BedDirt", bedT.transform).AddComponent<DumpTruckDirt>();
            dirt.MyVehicleRigidbody = truck.MyRigidbody;
            dirt.BoxContactForwarder = forward;
            (dirt.FrontBed = Obj("FrontBed", bedT.transform).transform).localPosition = Vector3.forward * 3f;
            dirt.BackBed = Obj("BackBed", bedT.transform).transform;
            dirt.CollisionMesh = Obj("DirtCollision", dirt.transform).AddComponent<SkinnedCollisionHelper>();
            dirt.ThrowSpeedByPctAngle = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            dirt.Sound = dirt.gameObject.AddComponent<StudioEventEmitter>();
            dirt.Bed = bedJoint;
            truck.Dirt = dirt;
            truck.Digging.Dirt = dirt;

            var rig = Obj("DredgeRig");
            rig.transform.position = c + new Vector3(0f, -0.6f, 12f);
            var chain = Obj("BucketChain", rig.transform);
            chain.AddComponent<Rigidbody>();
            chain.AddComponent<HingeJoint>();
            chain.AddComponent<ParticleSystem>();
            var dredge = chain.AddComponent<DredgeBucket>();
            dredge.particleDirt = chain.GetComponent<ParticleSystem>();
            var lump = UnityEngine.Engine.CreatePrefab("DredgeDirt");
            lump.AddComponent<DirtBase>();
            dredge.DirtPrefab = lump;
            int count = 4;
            dredge.Buckets = new Transform[count];
            dredge.MyBoxColliders = new BoxCollider[count];
            dredge.MyDiggings = new DiggingController[count];
            for (int k = 0; k < count; k++)
            {
                var bucket = Obj("Bucket" + k, chain.transform);
                bucket.transform.localPosition = new Vector3(0f, -0.5f, k * 1f); // the chain's loop, its lower run in the ground
                dredge.Buckets[k] = bucket.transform;
                dredge.MyBoxColliders[k] = MTrigger(bucket, 0.6f).GetComponent<BoxCollider>();
                bucket.AddComponent<ContactForwarder>();
                dredge.MyDiggings[k] = new DiggingController { DirtPartice = new ParticleSystem[0], DigDirtPartice = new ParticleSystem[0], CollidersToIgnoreWhenFull = new Collider[0], _maxShovelVolume = 10f };
            }
            dredge.Wheels = new[] { Obj("Wheel", chain.transform).transform };
            foreach (var (lever, call) in new[] { ("OnOffLever", "OnOffSwitch"), ("UpLever", "UpSwitch"), ("DownLever", "DownSwitch") })
            {
                var l = Obj(lever, rig.transform);
                l.layer = LayerMask.NameToLayer("Usable");
                l.transform.localPosition = new Vector3(lever == "OnOffLever" ? -3f : lever == "UpLever" ? -5f : -7f, 0f, -3f);
                MTall(l, 0.4f, 0.4f);
                var use = l.AddComponent<UseAction>();
                use.UseFunctionName = call;
                use.GameObjectReference = chain;
            }

            var loader = MBody<Ladowarka>("Loader", new Vector3(50f, 0.6f, 45f)); // articulated: the steering joints turn both axles
            MArticulated(loader);
            loader.SteerSpeed = 20f;
            var lArm = Obj("LoaderArm", loader.transform);
            var lBucket = Obj("LoaderBucket", lArm.transform);
            MHinge(lArm, -40f, 40f); MHinge(lBucket, -40f, 40f);
            loader.ControledJoints.Arms = new[] { new Backhoe { Arm = lArm, Axis = "Machine Axis 1", AngularSpeed = 20f }, new Backhoe { Arm = lBucket, Axis = "Machine Axis 2", AngularSpeed = 20f } };
            loader.ControledJoints.Enabled = true;

            // the loader's bucket digs as the excavator's (DigOnlyWhenAccelerating: it fills as the loader drives on with it in the ground): the arm, hinged
            // at the cab's front, rises on Machine Axis 1 up; at rest the blades are ~0.4 m over the ground; Machine Axis 2 tips the bucket to 90° (its load spills past ~50°)
            lArm.transform.localPosition = new Vector3(0f, 0.8f, 1f);
            lArm.GetComponent<AnimatedJoint>().RotateAxis = Vector3.left;
            lBucket.transform.localPosition = new Vector3(0f, -0.5f, 2.4f);
            lBucket.GetComponent<AnimatedJoint>().Max = 90f;
            loader.Digging.Enabled = true;
            MShovel(loader.Digging, lBucket.transform, Vector3.zero);
            loader.Digging._maxShovelVolume = 2f;

            var bed = Obj("TransportBed", pickup.transform);
            bed.transform.localPosition = new Vector3(0f, 0.6f, -1.2f);
            MTrigger(bed, 1.2f).AddComponent<TransportBed>();
            var crate = Obj("Crate"); // cargo lying on the pickup's bed
            crate.layer = LayerMask.NameToLayer("Pickable");
            crate.transform.position = bed.transform.position;
            crate.AddComponent<Rigidbody>();
            crate.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
            crate.AddComponent<GoldDiggerS.SaveMe>();

            var jackHolder = Obj("CarJackHolder", pickup.transform); // under the rear-left corner
            jackHolder.layer = LayerMask.NameToLayer("Usable");
            jackHolder.transform.localPosition = new Vector3(-1f, -0.6f, -1.4f);
            MTall(jackHolder, 0.4f, 0.4f);
            jackHolder.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", jackHolder.transform);
            var jh = jackHolder.AddComponent<CarJackHolder>();
            jh.Type = Holder.HolderType.CarJack;
            var tyre = Obj("Tyre_RL", pickup.transform.Find("Wheel_RL")); // the wheel part the jack is for (let down only with it in place)
            tyre.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            (jh.Wheel = tyre.AddComponent<CheckAndRepair>()).WearingCondition = CheckAndRepair.EWearConditions.DrivingThroughHoles;
            jh.Wheel.DestroyedType = CheckAndRepair.EDestroyedType.Wheel_RL;
            var jack = Obj("CarJack");
            jack.layer = LayerMask.NameToLayer("Pickable");
            jack.transform.position = new Vector3(27.4f, 0f, 29f); // at arm's reach beside the holder
            jack.AddComponent<Rigidbody>();
            MTall(jack, 0.3f, 0.3f);
            var upBox = Obj("UpBox", jack.transform);
            upBox.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f); // lifts along its forward: up
            upBox.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
            var handle = Obj("JackHandle", jack.transform);
            handle.layer = LayerMask.NameToLayer("Usable");
            handle.transform.localPosition = new Vector3(-0.8f, 0f, 0f);
            MTall(handle, 0.3f, 0.3f);
            var carJack = jack.AddComponent<CarJack>();
            carJack.Type = Holder.HolderType.CarJack;
            carJack.UpBox = upBox.transform;
            carJack.JackHandle = handle.transform;
            var pump = handle.AddComponent<UseAction>(); // Action pumps it up, ToolAction2 lets it down
            pump.GameObjectReference = jack;
            pump.MyUseBehaviour = UseBehaviour.Hold;
            pump.UseFunctionName = "LiftUp"; pump.ReleaseFunctionName = "StopLiftUp";
            pump.UseFunctionName2 = "LiftDown"; pump.ReleaseFunctionName2 = "StopLiftDown";

            var trailer = Obj("Trailer");
            trailer.transform.position = new Vector3(30f, 0.6f, 24.4f);
            trailer.AddComponent<Rigidbody>();
            trailer.AddComponent<BoxCollider>().size = new Vector3(2f, 0.8f, 3f);
            trailer.AddComponent<SimpleTrailerController>();
            Sellable(trailer, "UI_MACHINE_TRAILER", 1500);
            trailer.AddComponent<Trailer>().Anchor = new Vector3(0f, 1.39f, 2.6f); // the drawbar's tip, at the pickup's hitch height (Trailer pulls it to 1.39 m over the pickup's origin)
            MHitch(trailer, 2.6f);

            // The loader's battery door (OpenableObject3: BatteryDoorOpen / BatteryDoorClosed) and, beside it, its fuel filter fitted in its
            // holder: Action takes it out (RepairHoldable.Detach: the holder hands the player a filter of HoldablePrefab), a filter put into
            // the empty holder is fitted. Not in a repair group (NoRepairGroup): taking it out raises LoaderFuelDetached. A spare lies by it.
            var batteryDoor = UsePart("BatteryDoor", loader.transform, null, "Action");
            batteryDoor.Label = PromptLabel.Open;
            batteryDoor.transform.localPosition = new Vector3(1.1f, -0.6f, 1f);
            batteryDoor.gameObject.AddComponent<OpenableObject3>().Shifter = new ToggleShifter();
            var filterHolder = HolderPart<RepairHolder>("FuelFilterHolder", loader.transform, Holder.HolderType.FuelFilter, new Vector3(1.1f, -0.6f, -0.5f));
            filterHolder.gameObject.layer = 0; // as RepairHolder.AttachObject leaves it with the filter in
            filterHolder.gameObject.AddComponent<MeshRenderer>().enabled = false;
            filterHolder.DeactivateTrigger = false; // its one collider is the one the player aims at
            var fitted = loader.transform.Find("FuelFilter").gameObject;
            fitted.layer = LayerMask.NameToLayer("Usable");
            fitted.transform.localPosition = filterHolder.transform.localPosition;
            MTall(fitted, 0.4f, 0.4f);
            fitted.AddComponent<UseAction>().UseFunctionName = "Detach";
            fitted.GetComponent<CheckAndRepair>().MyRepairType = CheckAndRepair.RepairType.LoaderFuelFilter;
            fitted.GetComponent<CheckAndRepair>().NoRepairGroup = true;
            var fittedHoldable = fitted.AddComponent<RepairHoldable>();
            fittedHoldable.Type = Holder.HolderType.FuelFilter;
            filterHolder.ObjectInHolder = fittedHoldable; fittedHoldable.MyHolder = filterHolder;
            var looseFilter = filterHolder.HoldablePrefab = UnityEngine.Engine.CreatePrefab("FuelFilter");
            looseFilter.layer = LayerMask.NameToLayer("Pickable");
            looseFilter.AddComponent<Rigidbody>();
            looseFilter.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            looseFilter.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            looseFilter.AddComponent<CheckAndRepair>();
            looseFilter.AddComponent<RepairHoldable>().Type = Holder.HolderType.FuelFilter;
            Object.Instantiate(looseFilter, new Vector3(53f, 0.2f, 43f), Quaternion.identity).name = "NewFuelFilter";
        }

        // A digging bucket (DiggingController): blades and shovel box (triggers whose contacts it reads), and the dirt in it with the points
        // it slides between to the lip and spills when the bucket tips (ShovelDirt); `at` is the shovel box's centre on the bucket.
        static void MShovel(DiggingController digging, Transform link, Vector3 at)
        {
            var blades = Obj("Blades", link);
            blades.transform.localPosition = at + new Vector3(0f, -0.5f, 0.5f);
            digging.BladesBoxCollider = MTrigger(blades, 0.5f).GetComponent<BoxCollider>();
            blades.AddComponent<ContactForwarder>();
            var shovelBox = Obj("ShovelBox", link);
            shovelBox.transform.localPosition = at;
            digging.ShovelBoxCollider = MTrigger(shovelBox, 0.8f).GetComponent<BoxCollider>();
            shovelBox.AddComponent<ContactForwarder>();
            var bDirt = Obj("BucketDirt", link);
            var pBack = Obj("Point_Back", bDirt.transform);
            Obj("Point_Front", pBack.transform); Obj("Rocks", pBack.transform);
            Obj("DirtMesh", bDirt.transform).AddComponent<SkinnedMeshRenderer>();
            var shovelDirt = bDirt.AddComponent<ShovelDirt>();
            shovelDirt.NumberOfRocks = 0;
            shovelDirt.RockPrefab = UnityEngine.Engine.CreatePrefab("BucketRock");
            shovelDirt.RockPrefab.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            var sMesh = Obj("ShovelMesh", link);
            sMesh.transform.localPosition = at;
            (shovelDirt.ShovelMeshCollider = sMesh.AddComponent<MeshCollider>()).enabled = false;
            foreach (var (n, x, z) in new[] { ("Front1", 0.4f, 0.8f), ("Front2", -0.4f, 0.8f), ("End1", 0.4f, 0f), ("End2", -0.4f, 0f) })
                typeof(ShovelDirt).GetField(n).SetValue(shovelDirt, MPoint(n, link, at + new Vector3(x, n[0] == 'F' ? 0.1f : 0f, z)));
            digging.Dirt = shovelDirt;
        }

        // A trailer's hook (its trigger meets the pickup's hook) at z, and the Usable drawbar beside it that hitches and unhitches.
        static void MHitch(GameObject trailer, float z)
        {
            var hook = Obj("Hook", trailer.transform);
            hook.transform.localPosition = new Vector3(0f, -0.2f, z);
            MTrigger(hook, 0.6f).AddComponent<TrailerHook>().OnCanConnect = Obj("OnCanConnect", hook.transform);
            var drawbar = Obj("Drawbar", trailer.transform);
            drawbar.layer = LayerMask.NameToLayer("Usable");
            drawbar.transform.localPosition = new Vector3(0.8f, -0.6f, z - 0.6f);
            MTall(drawbar, 0.4f, 0.4f);
            var connect = drawbar.AddComponent<UseAction>();
            connect.UseFunctionName = "ConnectToPickup";
            connect.GameObjectReference = trailer;
        }

        // Each kind of machine that the shops and claims hold: object (prefab) name, sale name, price (its sale card; the laptop's machine list holds each).
        static readonly (string Name, string Item, int Price)[] MachineKinds = {
            ("ShopPickup", "UI_MACHINE_PICKUP", 5000), ("Pickup", "UI_MACHINE_PICKUP", 5000), ("Koparka", "UI_MACHINE_KOPARKA", 8000), ("Loader", "UI_MACHINE_LOADER", 10000),
            ("Dozer", "UI_MACHINE_DOZER", 20000), ("BladeDozer", "UI_MACHINE_BLADEDOZER", 15000), ("DumpTruck", "UI_MACHINE_DUMPTRUCK", 12000), ("Frankenstein", "UI_MACHINE_FRANKENSTEIN", 6000),
            ("Trailer", "UI_MACHINE_TRAILER", 1500), ("MobileWashplant", "UI_MACHINE_MOBILE_WASHPLANT", 12000), ("MagnetiteTrailer", "UI_MACHINE_MAGNETITE_TRAILER", 3000),
            ("UI_MACHINE_DREDGE", "UI_MACHINE_DREDGE", 20000), ("UI_MACHINE_EXCAVATOR", "UI_MACHINE_EXCAVATOR", 8000) };

        // The sale card of a claim's machine: name, category and price (the laptop and the counter pay its price).
        static SellableObject Sellable(GameObject go, string item, int price)
        {
            var s = go.AddComponent<SellableObject>();
            s.OrginalPrefabName = go.name;
            s.MyDescriptor = new ItemDescriptor { ItemPrefab = go, ItemName = item, ItemDescription = item, price = price, ItemCategory = ItemDescriptor.EItemCategory.MACHINE };
            return s;
        }

        // A machine body: rigidbody, bounds, vehicle physics, four wheels, door (Usable, enters on Action), cameras, battery, dashboard, lights.
        static T MBody<T>(string name, Vector3 pos) where T : MachineController
        {
            var root = Obj(name);
            root.transform.position = pos;
            var body = root.AddComponent<Rigidbody>();
            var box = root.AddComponent<BoxCollider>();
            box.size = new Vector3(2f, 1f, 4f);
            root.AddComponent<VPVehicleController>();
            root.AddComponent<GoldDiggerS.SaveMe>().SaveID = name; // AreaObjectParentManage moves what has a SaveMe
            var kind = System.Array.Find(MachineKinds, k => k.Name == name);
            Sellable(root, kind.Item, kind.Price);
            var m = root.AddComponent<T>();
            m.MyRigidbody = body;
            m.MyBoundsBox = box;
            int i = 0;
            foreach (var w in new[] { "Wheel_FL", "Wheel_FR", "Wheel_RL", "Wheel_RR" })
            {
                var wheel = Obj(w, root.transform);
                wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.9f : 0.9f, -0.3f, i++ < 2 ? 1.4f : -1.4f);
                wheel.AddComponent<VPWheelCollider>().suspensionDistance = 0.3f;
            }

            var door = Obj("Door", root.transform);
            door.layer = LayerMask.NameToLayer("Usable");
            door.transform.localPosition = new Vector3(-1.1f, -0.6f, 0.5f);
            MTall(door, 0.2f, 1.2f);
            var use = door.AddComponent<UseAction>();
            use.Label = PromptLabel.Open;
            use.UseFunctionName = "EnterToVehicle";
            use.GameObjectReference = root;

            var cabin = Obj("CabinCamera", root.transform);
            cabin.transform.localPosition = new Vector3(-0.4f, 1.2f, 0.3f);
            cabin.AddComponent<CabinMouseLook>();
            var orbit = Obj("OrbitCamera", root.transform);
            var orbitLook = orbit.AddComponent<MouseOrbit>();
            orbitLook.TargetPoints = new[] { Obj("OrbitTarget", root.transform).transform, Obj("OrbitTarget2", root.transform).transform };
            var drive = Obj("DriveCamera", root.transform);
            drive.AddComponent<SmoothFollowDriver>().Target = root.transform;
            var exit = Obj("PlayerExitPoint", root.transform);
            exit.transform.localPosition = new Vector3(-2.5f, 0f, 0.5f);
            m.EnterVehicle = new EnterVehicleController(m, true)
            {
                CabinCamera = cabin, OrbitCamera = orbit, DriveCamera = drive, PlayerExitPoint = exit.transform,
                Door = new PingPongShifter(), PassengerDoor = new PingPongShifter(), OperatorDoor = new PingPongShifter(),
                SourcesToFadeWhenInCabin = new List<AudioSource>()
            };

            var battery = Obj("Battery", root.transform);
            battery.layer = LayerMask.NameToLayer("Usable");
            battery.transform.localPosition = new Vector3(0f, 0.6f, 1.6f);
            battery.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.3f);
            battery.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            battery.AddComponent<CheckAndRepair>().WearingCondition = CheckAndRepair.EWearConditions.Discharging;
            battery.AddComponent<RepairHoldable>();
            var filter = Obj("FuelFilter", root.transform);
            filter.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            var wear = filter.AddComponent<CheckAndRepair>();
            wear.WearingCondition = CheckAndRepair.EWearConditions.EngineWorking;
            wear.DestroyedType = CheckAndRepair.EDestroyedType.EngineStop;
            // The fuel filler (Fuel.MyFuelHolder): the pump's nozzle (its GUI fills the machine found above its FuelConsumer) or a jerry can.
            var filler = Obj("FuelFiller", root.transform);
            filler.transform.localPosition = new Vector3(-1.1f, 0.3f, -1f); // the left side
            var fuelHolder = (FuelPistolHolder)FuelHolderAt(filler, typeof(FuelPistolHolder));
            fuelHolder.FuelPistolTrigger = filler.GetComponent<BoxCollider>();
            fuelHolder.FuelPistolMeshOutline = filler.GetComponent<OutlineData>().OutlinedMesh.AddComponent<MeshRenderer>();
            fuelHolder.OutlineObject = filler.GetComponent<OutlineData>();
            fuelHolder.JerryCanTrigger = filler.AddComponent<BoxCollider>();
            fuelHolder.JerryCanTrigger.size = Vector3.one * 0.6f; fuelHolder.JerryCanTrigger.isTrigger = true; fuelHolder.JerryCanTrigger.enabled = false;
            var canMesh = Obj("JerryCanMesh", root.transform);
            canMesh.transform.localPosition = filler.transform.localPosition;
            canMesh.AddComponent<MeshFilter>();
            fuelHolder.JerryCanMeshOutline = canMesh.AddComponent<MeshRenderer>();
            m.Fuel.MyFuelHolder = fuelHolder;
            filler.AddComponent<FuelConsumer>();
            m.Battery.Enabled = m.Fuel.Enabled = m.Repair.Enabled = m.Lights.Enabled = m.Shifters.Enabled = m.Display.Enabled = true;

            var light = Obj("HeadLight", root.transform);
            m.Lights.Lights = new[] { light.AddComponent<Light>() };
            var dash = Obj("Dashboard", root.transform);
            dash.AddComponent<Canvas>();
            m.Display.Display = dash;
            m.Display.GearText = Obj("Gear", dash.transform).AddComponent<Text>();
            m.Display.VelocityText = Obj("Velocity", dash.transform).AddComponent<Text>();
            m.Display.RpmImage = Obj("Rpm", dash.transform).AddComponent<Image>();
            m.Display.HandbrakeImage = Obj("Handbrake", dash.transform).AddComponent<Image>();
            m.Display.FuelSlider = MSlider(dash.transform, "Fuel");
            m.Display.BatterySlider = MSlider(dash.transform, "Battery");
            return m;
        }

        // The steering of an articulated machine (DumpTruck, Ladowarka: same field names): centre of mass, steering joints, axle pivots.
        static void MArticulated(MachineController m)
        {
            m.GetComponent<VPVehicleController>().centerOfMass = Obj("CenterOfMass", m.transform).transform;
            var t = m.GetType();
            foreach (var n in new[] { "SteeringJoint", "BackSteeringJoint" })
            {
                var j = Obj(n == "SteeringJoint" ? "FrontSteer" : "BackSteer", m.transform).AddComponent<AnimatedJoint>();
                j.RotateAxis = Vector3.up;
                t.GetField(n).SetValue(m, j);
            }
            t.GetField("FrontAxlePivot").SetValue(m, MPoint("FrontAxlePivot", m.transform, Vector3.forward * 1.4f));
            t.GetField("BackAxlePivot").SetValue(m, MPoint("BackAxlePivot", m.transform, Vector3.back * 1.4f));
            t.GetField("WheelAxle").SetValue(m, Obj("WheelAxle", m.transform).transform);
            t.GetField("BackWheelAxle").SetValue(m, Obj("BackWheelAxle", m.transform).transform);
            foreach (var w in new[] { "Wheel_FL", "Wheel_FR", "Wheel_RL", "Wheel_RR" }) // each axle carries its wheels
                m.transform.Find(w).SetParent(m.transform.Find(w[6] == 'F' ? "WheelAxle" : "BackWheelAxle"), true);
            t.GetField("SteeringToSpeed").SetValue(m, new AnimationCurve());
        }

        // A usable part's collider: 2 m tall from the part's foot, so a level look from `goto` meets it.
        static BoxCollider MTall(GameObject go, float width, float depth)
        {
            var box = go.AddComponent<BoxCollider>();
            box.center = Vector3.up;
            box.size = new Vector3(width, 2f, depth);
            return box;
        }

        static AnimatedJoint MHinge(GameObject go, float min, float max)
        {
            var j = go.AddComponent<AnimatedJoint>();
            j.RotateAxis = Vector3.right;
            j.UseLimits = true;
            j.Min = min;
            j.Max = max;
            return j;
        }

        static Transform MPoint(string name, Transform parent, Vector3 local)
        {
            var t = Obj(name, parent).transform;
            t.localPosition = local;
            return t;
        }

        // The four places a steel rope hooks onto (the excavator's shovel, the mission's fuel tank): "Hooks/Hook_N" at the corners, each with
        // its ShovelRopeHolder one level under it (FuelTankQuest.Start finds the shovel's so), the hook anchored on the holder.
        static void RopeHooks(Transform parent, float x, float y, float z)
        {
            var hooks = Obj("Hooks", parent).transform;
            foreach (var (n, sx, sz) in new[] { ("Hook_1", -1f, 1f), ("Hook_2", 1f, 1f), ("Hook_2 (1)", 1f, -1f), ("Hook_1 (1)", -1f, -1f) })
            {
                var hook = MPoint(n, hooks, new Vector3(sx * x, y, sz * z));
                var holder = HolderPart<ShovelRopeHolder>("Holder", hook, Holder.HolderType.ShovelRope, Vector3.zero);
                holder.MyAnchor = holder.transform;
            }
        }

        static GameObject MTrigger(GameObject go, float size)
        {
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = Vector3.one * size;
            return go;
        }

        static Indicator MIndicator(GameObject go)
        {
            go.SetActive(false);
            var ind = go.AddComponent<Indicator>();
            foreach (var n in new[] { "White", "Gray", "Green", "Red" })
            {
                var light = Obj(n, go.transform);
                light.AddComponent<MeshFilter>();
                light.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
                typeof(Indicator).GetField(n).SetValue(ind, light);
            }
            Obj("Text", ind.Green.transform).AddComponent<TextMesh>();
            go.SetActive(true);
            return ind;
        }

        static Slider MSlider(Transform parent, string name)
        {
            var s = Obj(name, parent);
            Obj("Label", s.transform).AddComponent<Text>();
            return s.AddComponent<Slider>();
        }
    }
}
