// Builder of ALLOTMENT I's wash plants (helper "washplant"), in x -45..-30, z 15..35: its own generator and pump (cable and hose laid),
// the trailer-mounted mobile plant unhooked on its pad (fill hopper, On/Off button, bucket beside its empty place), and a plant put together from parts.
using FMODUnity;
using GoldDigger;
using ParticlePlayground;
using UnityEngine;
using VehiclePhysics;

namespace Host
{
    public static partial class Scenes
    {
        static partial void AllotmentWashplant()
        {
            Box("WashplantPad", new Vector3(-37.5f, -0.5f, 25f), new Vector3(15f, 1f, 20f), "Default");
            var generator = MobileGenerator(new Vector3(-42f, 0.5f, 30f));
            generator.gameObject.name = "WashplantGenerator";
            var pump = WaterPump(new Vector3(-33f, 0.5f, 32f));
            pump.gameObject.name = "WashplantPump"; pump._ropeWaterIn.name = "WashplantPumpHoseIn";
            var go = Obj("MobileWashplant");
            go.transform.position = new Vector3(-38f, 0.5f, 25f);
            go.AddComponent<Rigidbody>();
            go.AddComponent<SimpleTrailerController>();
            Sellable(go, "UI_MACHINE_MOBILE_WASHPLANT", 12000);
            go.AddComponent<Trailer>().Anchor = new Vector3(0f, 1.39f, 4f); // the drawbar's tip, at the pickup's hitch height (as the trailer's)
            foreach (var x in new[] { -1f, 1f }) Obj("Wheel", go.transform).AddComponent<VPWheelCollider>().transform.localPosition = new Vector3(x, -0.2f, -1f);
            MHitch(go, 4f);
            var power = Supply(go, generator, pump);
            Obj("Marker", HolderPart<Holder>("Bucket_1", go.transform, Holder.HolderType.Bucket, new Vector3(-2.5f, -0.2f, -2f)).transform); // the place of the bucket it fills, empty
            var plant = go.AddComponent<MobileWashplant>();
            RopeSocket(go, new Vector3(-1.5f, -0.3f, 2f), Holder.HolderType.RopePowerFat).name = "BigFemaleSocket"; // a generator's cable plugs in here
            RopeSocket(go, new Vector3(2.6f, -0.3f, -1f), Holder.HolderType.WaterRopeThin).name = "WaterSmallSocket"; // a pump's hose, here
            go.AddComponent<PowerType>().MyPowerType = RopeConnectable.RopeConnectedTo.MobileWashplant;
            plant._PowerConsumer = power; plant._WaterConsumer = go.GetComponent<WaterConsumer>();
            var dirt = Obj("DirtPlane", go.transform);
            dirt.AddComponent<MeshRenderer>();
            plant.DirtPlane = dirt.transform;
            plant.WaterMeshes = new[] { Obj("WaterMesh", go.transform).transform };
            foreach (var n in new[] { "TapWaterMesh", "Swing", "Pump1", "Pump2", "VolumeThrow", "VolumeThrowBack" })
                typeof(MobileWashplant).GetField(n).SetValue(plant, Obj(n, go.transform).transform);
            plant.VolumeThrow.localPosition = new Vector3(0f, 0f, -3f); plant.VolumeThrowBack.localPosition = new Vector3(0f, 0f, 3f);
            plant.SmokeArea = Obj("SmokeArea", go.transform).AddComponent<PlaygroundParticlesC>();
            plant.Trommel = go.AddComponent<StudioEventEmitter>(); plant.EngineEmitter = go.AddComponent<StudioEventEmitter>();
            plant.DuplexJig = go.AddComponent<StudioEventEmitter>(); plant.DirtFillEmitter = go.AddComponent<StudioEventEmitter>();
            plant.BucketIndicator = MIndicator(Obj("BucketIndicator", go.transform)); plant.MudIndicator = MIndicator(Obj("MudIndicator", go.transform));
            plant.Bucket1 = BucketObj("MobileWashplantBucket", new Vector3(-40.5f, 0.3f, 25f));
            var drum = Obj("TrommelDrum", go.transform);
            var drumBody = drum.AddComponent<Rigidbody>();
            drum.AddComponent<HingeJoint>().connectedBody = go.GetComponent<Rigidbody>();
            var trommel = Obj("MobileTrommel", go.transform).AddComponent<WashPlantMobileTrommel>();
            trommel.MyMobileWashplant = plant; trommel.MyPowerConsumer = power; trommel.WashPlantTrommelRigidbody = drumBody;
            trommel.TrommelRols = new[] { Obj("TrommelRol", trommel.transform).transform };
            trommel.Trommel = trommel.gameObject.AddComponent<StudioEventEmitter>();
            var fill = Box("Fill", go.transform.position, Vector3.one * 3.5f, "Default"); // the hopper; reaches the shovel blade of a player at `goto`
            fill.transform.SetParent(go.transform, true);
            fill.GetComponent<BoxCollider>().isTrigger = true;
            fill.AddComponent<MobileWashplantGoldCounter>().WashPlant = plant;
            UsePart("Button_OnOff", go.transform, go, "OnOffSwitch").transform.localPosition = new Vector3(0f, 0f, -4f);
            AssembledWashplant(generator, pump);
        }

        // The wash plant put together from parts: a frame with a holder per part (shaker, trommel, sluice boxes, duplex jig) and the
        // dirt hopper counting the gold; the shaker, trommel, sluice box 3 (two miner's mosses under grilles) and jig lie beside their holders.
        static void AssembledWashplant(PowerStationController generator, WaterStationController pump)
        {
            var frame = Obj("WashplantFrame");
            frame.transform.position = new Vector3(-40f, 0.5f, 17.5f);
            var hopper = Box("WashplantHopper", new Vector3(-32.5f, 0.5f, 18f), Vector3.one * 3.5f, "Default");
            hopper.transform.SetParent(frame.transform, true);
            hopper.GetComponent<BoxCollider>().isTrigger = true;
            var counter = hopper.AddComponent<WashPlantGoldCounter>();
            ShovelObjectsHolder holder(string n, ShovelHoldable.ObjectType type, float x, float z = 17.5f)
            {
                var h = Box(n, new Vector3(x, 0.5f, z), new Vector3(1.5f, 3f, 1.5f), "Default");
                h.transform.SetParent(frame.transform, true);
                h.GetComponent<BoxCollider>().center = Vector3.up; h.GetComponent<BoxCollider>().isTrigger = true;
                var soh = h.AddComponent<ShovelObjectsHolder>();
                soh.MyType = type; soh.MyGoldCounter = counter; soh.ObjectPosition = Obj("ObjectPosition", h.transform);
                return soh;
            }
            GameObject part(string n, ShovelHoldable.ObjectType type, float x) // lies 1.6 m in front of its holder
            {
                var p = Box(n, new Vector3(x, 0.5f, 15.9f), new Vector3(0.5f, 2.6f, 0.5f), "Pickable"); // reaches the eye line `goto` leaves
                p.GetComponent<BoxCollider>().center = Vector3.up;
                p.AddComponent<Rigidbody>();
                p.AddComponent<OutlineData>().Rotatable = false;
                p.AddComponent<ShovelHoldable>().MyType = type;
                p.AddComponent<WaterChangePhysicsMaterial>();
                return p;
            }
            void powered(GameObject p) { var pc = p.AddComponent<PowerConsumer>(); pc.Producent = generator; generator._PowerStationConsumerList.Add(pc); }
            counter.WashplantShakerHolders.Add(holder("ShakerHolder", ShovelHoldable.ObjectType.Shaker, -44f));
            counter.TrommelHolders.Add(holder("TrommelHolder", ShovelHoldable.ObjectType.Trommel, -41.5f));
            counter.WashplantMinerMossHolder = counter.SluiceBox3 = holder("SluiceBox3Holder", ShovelHoldable.ObjectType.SluiceBox3, -39f);
            counter.WashplantDuplexHolders.Add(holder("DuplexJigHolder", ShovelHoldable.ObjectType.DuplexJig, -36.5f));
            counter.WashplantDuplexHolders[0].MyDuplexJigGoldMultiply = 0.1f;
            counter.SluiceBox1 = holder("SluiceBox1Holder", ShovelHoldable.ObjectType.SluiceBox1, -44f, 34f); // the other sluice boxes' places, left empty
            counter.SluiceBox2 = holder("SluiceBox2Holder", ShovelHoldable.ObjectType.SluiceBox2, -44f, 34f);
            counter.SluiceBox4 = holder("SluiceBox4Holder", ShovelHoldable.ObjectType.SluiceBox4, -44f, 34f);
            counter.SluiceBox4_1 = holder("SluiceBox4_1Holder", ShovelHoldable.ObjectType.SluiceBox4_1, -44f, 34f);

            var shakerPart = Obj("ShakerPart"); // the shaker's holdable sits under a parent (ShovelHoldable.Attach looks there for rope holders)
            var shaker = part("Shaker", ShovelHoldable.ObjectType.Shaker, -44f);
            shaker.transform.SetParent(shakerPart.transform, true);
            powered(shaker);
            var water = shaker.AddComponent<WaterConsumer>();
            water.Producent = pump; pump._WaterStationConsumerList.Add(water);
            var ws = shaker.AddComponent<WashPlantShaker>();
            CoreFill(ws, shaker.transform);
            ws.ShakerIn = Obj("ShakerIn", shaker.transform).AddComponent<ContactForwarder>();

            var trommel = part("Trommel", ShovelHoldable.ObjectType.Trommel, -41.5f);
            powered(trommel);
            var wt = trommel.AddComponent<WashplantTrommelBase>();
            CoreFill(wt, trommel.transform);
            wt.MyHoldable = trommel.GetComponent<ShovelHoldable>();

            var sluice = part("SluiceBox3", ShovelHoldable.ObjectType.SluiceBox3, -39f);
            var info = sluice.AddComponent<MinersMossInfoSluice>();
            for (int i = 0; i < 2; i++)
                foreach (var n in new[] { "MossHolder", "GrilleHolder" })
                {
                    var rh = Obj(n + i, sluice.transform).AddComponent<RepairHolder>();
                    rh.gameObject.AddComponent<MeshRenderer>();
                    rh.gameObject.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", rh.transform); // HolderObjectsManager outlines every holder
                    var held = Obj(n == "MossHolder" ? "SluiceMoss" + i : "Grille" + i, rh.transform);
                    rh.ObjectInHolder = n == "MossHolder" ? held.AddComponent<MinersMoss>() : held.AddComponent<Holdable>();
                    (n == "MossHolder" ? info.MinersMoss : info.MinersGrille).Add(rh);
                }

            var jig = part("DuplexJig", ShovelHoldable.ObjectType.DuplexJig, -36.5f);
            powered(jig);
            var duplex = jig.AddComponent<WashPlantDuplex>();
            CoreFill(duplex, jig.transform);
            duplex.Bucket1 = BucketObj("JigBucket1", new Vector3(-44.5f, 0.3f, 20f));
            duplex.Bucket2 = BucketObj("JigBucket2", new Vector3(-44.5f, 0.3f, 21.5f));
            duplex.Bucket1Indicator = MIndicator(Obj("Bucket1Indicator", jig.transform)); duplex.Bucket2Indicator = MIndicator(Obj("Bucket2Indicator", jig.transform));
        }
    }
}
