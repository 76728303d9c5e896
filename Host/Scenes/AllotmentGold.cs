// Builder of ALLOTMENT I's gold part (helper "gold"): the claim terrain with its gold grid, the hand shovel, dirt lumps, processing.
using FMODUnity;
using GoldDigger;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void AllotmentGold()
        {
            Resources.Register("Prefabs/VolumeDirt", VolumeDirtPrefab());
            ClaimTerrain("Terrain_Allotment_01", new Vector3(5f, -10f, -32f), true);
            var generator = MobileGenerator(new Vector3(-6f, 0.5f, 6f));
            RopeSocket(generator.gameObject, new Vector3(1.2f, -0.5f, 0f), Holder.HolderType.RopePowerFat); // the demo mission lays its cable to the mobile wash plant
            RopeSocket(generator.gameObject, new Vector3(0f, -0.5f, 1.2f), Holder.HolderType.RopePowerThin).name = "SmallFemaleSocket"; // and its thin cable to the separator
            var sep = Separator(new Vector3(-6f, 0.5f, 10f), generator);
            RopeSocket(sep.gameObject, new Vector3(-0.9f, -0.5f, -0.7f), Holder.HolderType.RopePowerThin).name = "SmallFemaleSocket";
            RopeSocket(sep.gameObject, new Vector3(-0.9f, -0.5f, 0.7f), Holder.HolderType.WaterRopeThin).name = "WaterSmallSocket";
            var places = Obj("Magnetite_Separator", sep.transform).transform; // the buckets it fills stand in its places, at its side
            HolderPart<BlockHolder>("Bucket_1", places, Holder.HolderType.Bucket, new Vector3(1.3f, -0.2f, -0.6f));
            HolderPart<BlockHolder>("Bucket_2", places, Holder.HolderType.Bucket, new Vector3(1.3f, -0.2f, 0.6f));
            BucketObj("SeparatorBucket1", new Vector3(-2.2f, 0.3f, 9.4f));
            BucketObj("SeparatorBucket2", new Vector3(-2.2f, 0.3f, 10.6f));
            BucketObj("Bucket", new Vector3(-8.5f, 1.1f, 10f));
            var river = Box("River", new Vector3(-8.5f, 1.1f, 8.2f), new Vector3(1f, 4f, 1f), "Default");
            river.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            river.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", river.transform);
            river.AddComponent<BucketRiverHolder>().Type = Holder.HolderType.Bucket;
            Box("BucketStand", new Vector3(-8.5f, 0.4f, 10f), new Vector3(0.8f, 0.8f, 0.8f), "Default"); // at arm's reach of `goto`
            var pump = WaterPump(new Vector3(-12f, 0.5f, 6f));
            var inlet = RopeSocket(pump.gameObject, new Vector3(0.9f, -0.5f, 0f), Holder.HolderType.WaterRopeFat); // the big hose's inlet
            inlet.name = "WaterBigSocketIn"; inlet.In = true;
            RopeSocket(pump.gameObject, new Vector3(-0.9f, -0.5f, 0f), Holder.HolderType.WaterRopeThin).name = "WaterSmallSocket"; // outlets: the wash plant's hose,
            RopeSocket(pump.gameObject, new Vector3(-0.9f, -0.5f, 1.2f), Holder.HolderType.WaterRopeThin).name = "WaterSmallSocket2"; // the separator's
            WaveTableObj(new Vector3(-10.5f, 0.5f, 10f), generator, pump);
            MagnetiteTrailerObj(new Vector3(-8.5f, 0.6f, 12.5f));
            var plant = Obj("BigWashplant").AddComponent<BigWashplant>();
            plant.transform.position = new Vector3(-15f, 0.5f, 16f);
            plant.Bucket1 = BucketObj("WashplantBucket1", new Vector3(-18.5f, 0.3f, 15f));
            plant.Bucket2 = BucketObj("WashplantBucket2", new Vector3(-18.5f, 0.3f, 17f));
            var hopper = Box("Hopper", plant.transform.position, Vector3.one * 3.5f, "Default"); // reaches the shovel blade of a player at `goto`
            hopper.transform.SetParent(plant.transform, true);
            hopper.GetComponent<BoxCollider>().isTrigger = true;
            hopper.AddComponent<BigWashplantVolumeCounter>().WashPlant = plant;
            ConveyorAndElevator(new Vector3(-15f, 0.5f, 22f), generator, hopper.transform.position);
            HogPanObj(new Vector3(-7.5f, 0.5f, 4.5f));
        }

        // the hog pan with its first sluice (two miner's mosses) mounted; its dirt box lies beside it, to be put on the mud box holder.
        static HogPan HogPanObj(Vector3 pos)
        {
            var go = Obj("HogPan");
            go.transform.position = pos;
            go.AddComponent<Rigidbody>().isKinematic = true;
            var hog = go.AddComponent<HogPan>();
            hog.MudBox = HolderPart<Holder>("MudBox", go.transform, Holder.HolderType.HogPanDirtBox, new Vector3(0f, 0.5f, 1f));
            hog.MudBox2 = HolderPart<Holder>("MudBox2", go.transform, Holder.HolderType.HogPanDirtBoxNoWater, new Vector3(1f, 0f, -1f));
            hog.Sluice1 = HolderPart<Holder>("Sluice1", go.transform, Holder.HolderType.HogPanSluice1, new Vector3(-1f, 0f, -1f));
            hog.Sluice2 = HolderPart<Holder>("Sluice2", go.transform, Holder.HolderType.HogPanSluice2, new Vector3(-2f, 0f, -1f));
            var sluice = Obj("Sluice", hog.Sluice1.transform);
            sluice.AddComponent<Rigidbody>().isKinematic = true;
            (hog.Sluice1.ObjectInHolder = hog.Sluice1Object = sluice.AddComponent<Holdable>()).Type = Holder.HolderType.HogPanSluice1;
            for (int i = 0; i < 2; i++)
            {
                var moss = Obj("Moss" + i, sluice.transform).AddComponent<MinersMoss>();
                moss.Type = Holder.HolderType.MinerMossHogPan;
                hog.MinerMoss.Add(moss); hog.MinerMossIndicator.Add(MIndicator(Obj("MossIndicator" + i, go.transform)));
            }
            hog.DirtIndicator = MIndicator(Obj("DirtIndicator", go.transform)); hog.WaterIndicator = MIndicator(Obj("WaterIndicator", go.transform));
            hog.Indicators = Obj("Indicators", go.transform);
            var box = Box("HogPanDirtBox", pos + new Vector3(-1.2f, 0.6f, 1f), Vector3.one * 0.8f, "Pickable"); // on a stand beside the mud box
            Box("DirtBoxStand", pos + new Vector3(-1.2f, -0.1f, 1f), Vector3.one * 0.4f, "Default");
            box.GetComponent<BoxCollider>().center = Vector3.up; box.GetComponent<BoxCollider>().size = new Vector3(0.8f, 2.6f, 0.8f); // reaches the eye line `goto` leaves
            box.AddComponent<Rigidbody>();
            box.AddComponent<Holdable>().Type = Holder.HolderType.HogPanDirtBox;
            var dirt = box.AddComponent<HogPanDirtBox>();
            var slot = Obj("ThrowSlot", box.transform);
            slot.layer = LayerMask.NameToLayer("Ignore Raycast");
            slot.AddComponent<BoxCollider>().isTrigger = true;
            dirt.ThrowSlot = slot.AddComponent<ContactForwarder>();
            dirt.BucketHolder = BucketHolderFor(box, new Vector3(0.5f, 0.5f, 2f)); // faces the river, in reach of a bucket carried from it
            var shovelHolder = UsePart("ShovelHolder", box.transform, null, "Unscrew");
            dirt.ShovelHolder = shovelHolder.gameObject.AddComponent<ShovelToolHolder>();
            dirt.ShovelHolder.ToolTypeToUnscrew = PlayerTool.EPlayerToolType.SHOVEL; dirt.ShovelHolder.IsHogPan = true;
            shovelHolder.gameObject.SetActive(false);
            return hog;
        }

        static T HolderPart<T>(string name, Transform parent, Holder.HolderType type, Vector3 local) where T : Holder
        {
            var go = UsePart(name, parent, null, null).gameObject;
            Object.Destroy(go.GetComponent<UseAction>());
            go.transform.localPosition = local;
            go.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", go.transform);
            var h = go.AddComponent<T>();
            h.Type = type;
            return h;
        }

        // a powered conveyor hopper catching thrown dirt, and a bucket elevator (as mounted together) lifting it to `throwOut`.
        static void ConveyorAndElevator(Vector3 pos, PowerStationController generator, Vector3 throwOut)
        {
            var go = Obj("ConveyorGround");
            go.transform.position = pos;
            var belt = go.AddComponent<ConveyorGround>();
            var katch = Box("CatchGround", pos, Vector3.one * 3.5f, "Default"); // reaches the shovel blade of a player at `goto`
            katch.transform.SetParent(go.transform, true);
            katch.GetComponent<BoxCollider>().isTrigger = true;
            belt.CatchGround = katch.AddComponent<ContactForwarder>();
            belt.DirtPlane = Obj("DirtPlane", go.transform);
            belt.BeltMaterial = new Material(Shader.Find("Standard"));
            belt.DirtInSound = go.AddComponent<StudioEventEmitter>();
            var lift = Obj("ConveyorElevator");
            lift.transform.position = pos + new Vector3(0f, 0f, -3f);
            var spline = Obj("Spline", lift.transform).AddComponent<CatmullRomSpline>();
            spline.PointsPerSegment = 1;
            var at = new[] { pos + new Vector3(0f, 0.5f, -3f), pos + new Vector3(0f, 0.5f, -1f), throwOut + new Vector3(0f, 3f, 2f), throwOut };
            var names = new[] { "Bottom", "ThrowIn", "Top", "ThrowOut" };
            for (int i = 0; i < 4; i++) { var p = Obj(names[i], spline.transform); p.transform.position = at[i]; spline.Points.Add(p.transform); }
            var el = lift.AddComponent<ConveyorElevator>();
            el.Spline = spline; el.VirtualVolumePrefab = VolumeDirtPrefab(); el.MyConveyorGround = belt;
            for (int i = 0; i < 2; i++) { var b = Obj("ElevatorBucket" + i, lift.transform); Obj("Quad", b.transform); el.Buckets.Add(b.transform); }
            foreach (var c in new MonoBehaviour[] { belt, el })
            {
                var power = c.gameObject.AddComponent<PowerConsumer>();
                power.Producent = generator; generator._PowerStationConsumerList.Add(power);
                if (c is ConveyorGround g) g.MyPower = power; else ((ConveyorElevator)c).MyPower = power;
            }
        }

        // the magnetite trailer (bucket holder facing the bucket stand), parked at a magnetite outlet where its valve sells the load.
        static MagnetiteTrailer MagnetiteTrailerObj(Vector3 pos)
        {
            var outlet = Box("MagnetiteOutlet", pos, Vector3.one, "Default");
            outlet.tag = "MagnetiteOut"; outlet.GetComponent<BoxCollider>().isTrigger = true;
            var go = Box("MagnetiteTrailer", pos, new Vector3(2f, 0.8f, 3f), "Default");
            go.AddComponent<Rigidbody>().isKinematic = true;
            Sellable(go, "UI_MACHINE_MAGNETITE_TRAILER", 3000);
            var hook = Box("Hook", pos + new Vector3(0f, -0.2f, 2.6f), Vector3.one * 0.6f, "Default");
            hook.transform.SetParent(go.transform, true);
            hook.GetComponent<BoxCollider>().isTrigger = true;
            hook.AddComponent<TrailerHook>().OnCanConnect = Obj("OnCanConnect", hook.transform);
            var t = go.AddComponent<MagnetiteTrailer>();
            t.FillInIndicator = MIndicator(Obj("FillInIndicator", go.transform));
            t.ValveShifter = new ToggleShifter();
            t.OutAnim = go.AddComponent<Animator>();
            var valve = UsePart("Valve", go.transform, go, null);
            valve.transform.localPosition = new Vector3(1.2f, 0f, 0f);
            valve.gameObject.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", valve.transform);
            (t.Valve = valve.GetComponent<BoxCollider>()).enabled = false;
            BucketHolderFor(go, new Vector3(0f, 0.4f, -1.3f));
            return t;
        }

        // water: a fuelled pump whose suction hose end (a rope end, as laid) lies in a creek.
        static WaterStationController WaterPump(Vector3 pos)
        {
            var creek = Box("Creek", pos + new Vector3(0f, -0.5f, -3f), new Vector3(2f, 1f, 2f), "Water");
            creek.GetComponent<BoxCollider>().isTrigger = true;
            var hose = Box("PumpHoseIn", creek.transform.position, new Vector3(0.2f, 0.2f, 0.2f), "Default");
            hose.AddComponent<Rigidbody>().isKinematic = true;
            hose.GetComponent<BoxCollider>().isTrigger = true;
            var go = Box("WaterPump", pos, Vector3.one, "Pickable");
            go.AddComponent<Rigidbody>();
            var fuel = go.AddComponent<FuelStationController>();
            fuel.IsInfinitySource = false; fuel.MaxCapacity = fuel.CurrentCapacity = 20f;
            var pump = go.AddComponent<WaterStationController>();
            pump.IsEnabled = true; pump.WaterProduced = 10f; pump.GroundedTransforms = new Transform[0];
            pump.WaterIndicator = MIndicator(Obj("WaterIndicator", go.transform)); pump.FuelIndicator = MIndicator(Obj("FuelIndicator", go.transform));
            pump._ropeWaterIn = hose.AddComponent<RopeConnectable>();
            for (int i = 0; i < 2; i++) pump.ShifterList.Add(new ToggleShifter());
            go.transform.rotation = Quaternion.Euler(-90f, 0f, 0f); // the pump model's forward points up (WaterStationController.CheckCanOperate)
            var sw = UsePart("PumpSwitch", go.transform, go, "EnabledSwitch", "EnabledSwitchRelase").transform;
            sw.rotation = Quaternion.identity; sw.position = pos + new Vector3(0f, 0.1f, -0.6f);
            return pump;
        }

        // the wave table, powered by the generator and fed by the pump; a bucket is emptied into it through its bucket holder.
        static WaveTable WaveTableObj(Vector3 pos, PowerStationController generator, WaterStationController pump)
        {
            var go = Box("WaveTable", pos, new Vector3(1f, 1f, 2f), "Default");
            go.AddComponent<Rigidbody>().isKinematic = true;
            Supply(go, generator, pump);
            var wt = go.AddComponent<WaveTable>();
            wt.GroundedTransforms = new Transform[0];
            foreach (var n in new[] { "Top", "DirtPlaneTransform1", "DirtPlaneTransform2", "DirtPlaneTransform1End", "DirtPlaneTransform2End" })
                typeof(WaveTable).GetField(n).SetValue(wt, Obj(n, go.transform).transform);
            wt.DirtPlane = Obj("DirtPlane", go.transform).AddComponent<SkinnedMeshRenderer>();
            wt.PowwerShifter = new ToggleShifter();
            wt.VFXAnim = Obj("VFXAnim", go.transform).AddComponent<Animation>();
            var jets = Obj("WaterJets", go.transform);
            jets.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            wt.WaterJets = jets.AddComponent<CheckAndRepair>();
            wt.DirtParcicles = Obj("DirtParcicles", go.transform); wt.DirtParcicles2 = Obj("DirtParcicles2", go.transform);
            wt.DirtParcicles3 = Obj("DirtParcicles3", go.transform); wt.CleanParticles = Obj("CleanParticles", go.transform);
            (wt.GroundParticles = Obj("GroundParticles", go.transform)).AddComponent<ParticleSystem>();
            (wt.GoldParticles = Obj("GoldParticles", go.transform)).AddComponent<ParticleSystem>();
            wt.WaveTableSound = go.AddComponent<StudioEventEmitter>();
            BucketHolderFor(go, new Vector3(0.8f, 0.5f, 0f)); // on the side of the bucket stand
            UsePart("WaveTableSwitch", go.transform, go, "OnShifterPress", "OnShifterRelase").transform.localPosition = new Vector3(0f, 0.5f, 1.2f);
            return wt;
        }

        // A consumer of the generator's power and the pump's water, as with their cable and hose laid.
        static PowerConsumer Supply(GameObject go, PowerStationController generator, WaterStationController pump)
        {
            var power = go.AddComponent<PowerConsumer>();
            power.PowerIndicator = MIndicator(Obj("PowerIndicator", go.transform));
            power.Producent = generator; generator._PowerStationConsumerList.Add(power);
            var water = go.AddComponent<WaterConsumer>();
            water.WaterIndicator = MIndicator(Obj("WaterIndicator", go.transform));
            water.Producent = pump; pump._WaterStationConsumerList.Add(water);
            return power;
        }

        // A bucket holder on a machine: the bucket put there is emptied into `logic` (Bucket.FillOut).
        static BucketHolderMagnetiteSeparator BucketHolderFor(GameObject logic, Vector3 local)
        {
            var bh = HolderPart<BucketHolderMagnetiteSeparator>("BucketHolder", logic.transform, Holder.HolderType.Bucket, local);
            bh.ObjectConnectedLogic = logic; bh.BucketAnimStart = Obj("BucketAnimStart", bh.transform).transform;
            return bh;
        }

        // a bucket (trigger inside catches thrown dirt lumps; the shovel holder above it takes the shovel to throw in).
        static Bucket BucketObj(string name, Vector3 pos)
        {
            var go = Obj(name);
            go.transform.position = pos;
            go.layer = LayerMask.NameToLayer("Pickable");
            go.AddComponent<Rigidbody>().isKinematic = true;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true; box.center = Vector3.up; box.size = new Vector3(0.5f, 2.6f, 0.5f); // reaches the eye line `goto` leaves
            var bottom = go.AddComponent<BoxCollider>(); // it lies on what it is dropped on
            bottom.center = new Vector3(0f, 0.3f, 0f); bottom.size = new Vector3(0.5f, 0.6f, 0.5f);
            var b = go.AddComponent<Bucket>();
            b.Type = Holder.HolderType.Bucket;
            b.WaterPoints = new System.Collections.Generic.List<Transform>(); b.MossAnimPoints = new System.Collections.Generic.List<Transform>();
            var plane = Obj("Plane", go.transform);
            plane.AddComponent<MeshFilter>();
            (b.PlaneRenderer = plane.AddComponent<MeshRenderer>()).material = new Material(Shader.Find("Standard"));
            b.TextCheat = Obj("TextCheat", go.transform).AddComponent<TextMesh>();
            b.ThrowWaterParticlesRoot = Obj("ThrowWaterParticlesRoot", go.transform).transform;
            b.ThrowWaterParticlesDirt = Obj("ThrowWaterParticlesDirt", go.transform).AddComponent<ParticleSystem>();
            b.ThrowWaterParticlesWater = Obj("ThrowWaterParticlesWater", go.transform).AddComponent<ParticleSystem>();
            var holder = UsePart("ShovelHolder", go.transform, null, "Unscrew");
            holder.transform.localPosition = new Vector3(0f, 1.65f, -0.3f);
            b.ShovelHolder = holder.gameObject.AddComponent<ShovelToolHolder>();
            b.ShovelHolder.ToolTypeToUnscrew = PlayerTool.EPlayerToolType.SHOVEL;
            var c = new RuntimeAnimatorController();
            c.layers.Add("New Layer");
            c.AddState("Ilde", 1);
            foreach (var st in new[] { "BucketIntoMagnetitSeparator", "FillBucketWithWater" }) { c.AddState(st, 1); c.AddTransition(st, "Ilde", null, 1f); }
            b.WaterFill = go.AddComponent<StudioEventEmitter>();
            (b.MyAnimator = go.AddComponent<Animator>()).runtimeAnimatorController = c;
            return b;
        }

        // A usable part: a box on the Usable layer whose UseAction sends `use` (and `release` when held) to `target`.
        static UseAction UsePart(string name, Transform parent, GameObject target, string use, string release = null, int param = 0)
        {
            var go = Obj(name, parent);
            go.layer = LayerMask.NameToLayer("Usable");
            var box = go.AddComponent<BoxCollider>();
            box.center = Vector3.up; box.size = new Vector3(0.6f, 2f, 0.6f); // reachable from where `goto` leaves the player
            var a = go.AddComponent<UseAction>();
            a.GameObjectReference = target; a.UseFunctionName = use; a.ReleaseFunctionName = release; a.UseIntParameter = param;
            a.MyUseBehaviour = release == null ? UseBehaviour.Click : UseBehaviour.Hold;
            return a;
        }

        // the mobile generator (fuel tank, on/off switch).
        static MobilePowerStationController MobileGenerator(Vector3 pos)
        {
            var go = Box("MobileGenerator", pos, Vector3.one, "Pickable");
            go.AddComponent<Rigidbody>();
            var fuel = go.AddComponent<FuelStationController>();
            fuel.IsInfinitySource = false; fuel.MaxCapacity = fuel.CurrentCapacity = 20f;
            var gen = go.AddComponent<MobilePowerStationController>();
            gen.Fuel = fuel; gen.EngineSound = "event:/Generator"; gen.GroundedTransforms = new Transform[0];
            gen.ShifterOnOff = new ToggleShifter();
            gen.IsEnabled = false;
            UsePart("OnOffSwitch", go.transform, go, "OnOff").transform.localPosition = new Vector3(0f, 0.6f, -0.6f);
            return gen;
        }

        // the magnetite separator, a power cable to the generator laid.
        static MagnetiteSeparator Separator(Vector3 pos, PowerStationController generator)
        {
            var go = Box("MagnetiteSeparator", pos, new Vector3(1f, 1f, 2f), "Default");
            go.AddComponent<Rigidbody>();
            var power = go.AddComponent<PowerConsumer>();
            power.ResourceRequest = 2f; power.PowerIndicator = MIndicator(Obj("PowerIndicator", go.transform));
            power.Producent = generator; generator._PowerStationConsumerList.Add(power);
            go.AddComponent<WaterConsumer>().WaterIndicator = MIndicator(Obj("WaterIndicator", go.transform));
            var sep = go.AddComponent<MagnetiteSeparator>();
            sep.GroundedTransforms = new Transform[0];
            sep.TapeMaterial = new Material(Shader.Find("Standard"));
            sep.Wheel = Obj("Wheel", go.transform).transform; sep.Wheel2 = Obj("Wheel2", go.transform).transform;
            sep.WaterPlane1 = Obj("WaterPlane1", go.transform).transform; sep.WaterPlane2 = Obj("WaterPlane2", go.transform).transform;
            sep.DirtParticle = Obj("DirtParticle", go.transform).AddComponent<ParticleSystem>();
            sep.WaterParticle = new[] { Obj("WaterParticle", go.transform).AddComponent<ParticleSystem>(), Obj("WaterParticle2", go.transform).AddComponent<ParticleSystem>() };
            sep.TapGold = Obj("TapGold", go.transform); sep.TapMagnetite = Obj("TapMagnetite", go.transform); sep.TapMagnetiteonGold = Obj("TapMagnetiteonGold", go.transform);
            sep.Bucket1Indicator = MIndicator(Obj("Bucket1Indicator", go.transform)); sep.Bucket2Indicator = MIndicator(Obj("Bucket2Indicator", go.transform));
            for (int i = 0; i < 2; i++) sep.ShifterList.Add(new ToggleShifter());
            BucketHolderFor(go, new Vector3(-0.8f, 0.5f, 0f));
            UsePart("SeparatorSwitch", go.transform, go, "EnabledSwitch", "EnabledSwitchRelase").transform.localPosition = new Vector3(0.6f, 0.5f, 0f);
            return sep;
        }

        // A claim: 64 x 64 m east of the player's start, surface at y = 0, a gold-rich geological lens in its middle (down to 4 m).
        static GoldTerrainDigger ClaimTerrain(string name, Vector3 position, bool owned)
        {
            var data = new TerrainData { heightmapResolution = 257, size = new Vector3(64f, 50f, 64f) };
            var heights = new float[257, 257];
            for (int y = 0; y < 257; y++) for (int x = 0; x < 257; x++) heights[y, x] = 0.2f;
            data.SetHeights(0, 0, heights);
            data.splatPrototypes = new[] { new SplatPrototype(), new SplatPrototype(), new SplatPrototype() };
            var go = Obj(name);
            go.tag = "DynamicTerrain";
            go.layer = LayerMask.NameToLayer("DynamicTerrain");
            go.transform.position = position;
            go.AddComponent<Terrain>().terrainData = data;
            go.AddComponent<TerrainCollider>().terrainData = data;
            var lens = Obj("GeologicalLayer", go.transform);
            lens.layer = LayerMask.NameToLayer("GeologicalLayer");
            lens.transform.localPosition = new Vector3(32f, 10f, 32f);
            lens.AddComponent<BoxCollider>().size = new Vector3(24f, 8f, 24f);
            go.AddComponent<GoldDiggerS.SaveMe>().SaveID = name;
            var digger = go.AddComponent<GoldTerrainDigger>();
            digger.IsOwner = owned;
            digger.GeologicalDataResXZ = 24;
            digger.GeologicalDataResY = 10;
            return digger;
        }

        static GameObject VolumeDirtPrefab()
        {
            var dirt = Engine.CreatePrefab("VolumeDirt");
            dirt.tag = "VolumeDirt";
            dirt.AddComponent<VirtualVolumeDirt>();
            dirt.AddComponent<Rigidbody>();
            dirt.AddComponent<SphereCollider>();
            return dirt;
        }

        // The hand shovel (Player.Tools[0]: Player.GetTool(SHOVEL) returns the first tool). Its blade reaches the ground in front of the player.
        public static GameObject ShovelTool()
        {
            var go = Engine.CreatePrefab("Shovel");
            go.AddComponent<Rigidbody>().isKinematic = true;
            var shovel = go.AddComponent<Shovel>();
            shovel.ToolType = PlayerTool.EPlayerToolType.SHOVEL;
            var blade = Obj("Blades", go.transform);
            blade.transform.localPosition = new Vector3(0f, -1.45f, 0.3f);
            shovel.BladesBoxCollider = blade.AddComponent<BoxCollider>();
            shovel.BladesBoxCollider.size = new Vector3(0.3f, 0.05f, 0.3f);
            shovel.BladesBoxCollider.isTrigger = true;
            blade.AddComponent<ContactForwarder>();
            shovel.HeapBox = Obj("HeapBox", blade.transform).AddComponent<BoxCollider>();
            shovel.HeapBox.enabled = false;
            shovel.BigBox = Obj("BigBox", go.transform).AddComponent<BoxCollider>();
            shovel.BigBox.enabled = false;
            shovel.ShovelPoint = Obj("ShovelPoint", blade.transform).transform;
            shovel.DirtPlane = Obj("DirtPlane", blade.transform).transform;
            shovel.volumeDirtPrefab = VolumeDirtPrefab();
            shovel.SoundEmiter = go.AddComponent<StudioEventEmitter>();
            shovel.SoundThrowGround = go.AddComponent<StudioEventEmitter>();
            shovel.SoundThrowBucket = go.AddComponent<StudioEventEmitter>();
            shovel.SoundThrowHog = go.AddComponent<StudioEventEmitter>();
            var c = new RuntimeAnimatorController();
            foreach (var s in new[] { "Ilde", "TryTakeGround", "GetOutDirt", "ThrowOut" }) c.AddState(s);
            c.AddTransition("Ilde", "TryTakeGround", a => a.GetBool("TryTakeDirt"));
            c.AddTransition("TryTakeGround", "GetOutDirt", a => a.GetBool("HasDirt"), 1f);
            c.AddTransition("TryTakeGround", "Ilde", a => !a.GetBool("HasDirt"), 1f);
            c.AddTransition("GetOutDirt", "ThrowOut", a => a.GetBool("ThrowOut"));
            c.AddTransition("ThrowOut", "Ilde", null, 1f);
            shovel.animator = go.AddComponent<Animator>();
            shovel.animator.runtimeAnimatorController = c;
            return go;
        }
    }
}
