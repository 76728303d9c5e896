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
            var sep = Separator(new Vector3(-6f, 0.5f, 10f), generator);
            sep.Bucket1 = BucketObj("SeparatorBucket1", new Vector3(-5f, 0.3f, 9f));
            sep.Bucket2 = BucketObj("SeparatorBucket2", new Vector3(-5f, 0.3f, 11f));
            BucketObj("Bucket", new Vector3(-8.5f, 1.1f, 10f));
            var river = Box("River", new Vector3(-8.5f, 1.1f, 8.2f), new Vector3(1f, 4f, 1f), "Default");
            river.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            river.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", river.transform);
            river.AddComponent<BucketRiverHolder>().Type = Holder.HolderType.Bucket;
            Box("BucketStand", new Vector3(-8.5f, 0.4f, 10f), new Vector3(0.8f, 0.8f, 0.8f), "Default"); // at arm's reach of `goto`
        }

        // J37: a bucket (trigger inside catches thrown dirt lumps; the shovel holder above it takes the shovel to throw in).
        static Bucket BucketObj(string name, Vector3 pos)
        {
            var go = Obj(name);
            go.transform.position = pos;
            go.layer = LayerMask.NameToLayer("Pickable");
            go.AddComponent<Rigidbody>().isKinematic = true;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true; box.center = Vector3.up; box.size = new Vector3(0.5f, 2.6f, 0.5f); // reaches the eye line `goto` leaves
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

        // J42: the mobile generator (fuel tank, on/off switch).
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

        // J41: the magnetite separator with its two buckets in place, a power cable to the generator laid.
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
            var holder = UsePart("BucketHolder", go.transform, null, null).gameObject;
            Object.Destroy(holder.GetComponent<UseAction>());
            holder.transform.localPosition = new Vector3(-0.8f, 0.5f, 0f);
            holder.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", holder.transform);
            var bh = holder.AddComponent<BucketHolderMagnetiteSeparator>();
            bh.Type = Holder.HolderType.Bucket; bh.ObjectConnectedLogic = go; bh.BucketAnimStart = Obj("BucketAnimStart", holder.transform).transform;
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
