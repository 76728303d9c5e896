// Builder of ALLOTMENT I's panning part (helper "panning"): a bucket, the gold pan, the panning bowl (hose from the pump laid).
using GoldDigger;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void AllotmentPanning()
        {
            BucketObj("PanBucket", new Vector3(-24f, 0.3f, 3f));
            GoldPanObj(new Vector3(-24f, 0.3f, 5f));
            PanningBowl(new Vector3(-24f, 0.2f, 7f));
        }

        // The gold pan: its water (PanningWater), a bucket holder to pour dirt in, the snuffer bottle and tweezers used when picking.
        static GoldPan GoldPanObj(Vector3 pos)
        {
            var go = Obj("GoldPan");
            go.transform.position = pos;
            go.layer = LayerMask.NameToLayer("Pickable");
            go.AddComponent<Rigidbody>().isKinematic = true;
            var box = go.AddComponent<BoxCollider>();
            box.center = Vector3.up; box.size = new Vector3(0.5f, 2.6f, 0.5f); // reaches the eye line `goto` leaves
            BucketHolderFor(go, new Vector3(0f, 0f, -0.8f));
            var water = Obj("PanWater", go.transform);
            water.transform.localPosition = new Vector3(0f, 0.06f, 0f);
            water.layer = LayerMask.NameToLayer("Water");
            var wbox = water.AddComponent<BoxCollider>();
            wbox.isTrigger = true; wbox.size = new Vector3(0.5f, 0.2f, 0.5f);
            water.AddComponent<PanningWater>().PreciseCheck = true;
            water.AddComponent<WaterInPan>();
            var dish = Obj("PanDish", go.transform); // the pan's bottom: lumps lie in its water
            dish.transform.localPosition = new Vector3(0f, -0.03f, 0f);
            dish.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.02f, 0.5f);
            var pan = go.AddComponent<GoldPan>();
            pan.Type = Holder.HolderType.GoldPan;
            pan.SpawnPoint = water.transform;
            pan.SpawnPositionDiff = new Vector3(0.12f, 0.02f, 0.12f);
            pan.GoldPrefab = PanLump("GoldLump", true);
            pan.GroundPrefab = PanLump("GroundLump", false);
            var bowlCollision = Obj("BowlCollision", go.transform).AddComponent<MeshCollider>();
            (pan.MeshColliderToBigBowlCollision = bowlCollision).enabled = false;
            var bottle = Obj("SnufferBottle", go.transform);
            bottle.AddComponent<Animation>();
            pan.SnufferBottleObject = bottle.AddComponent<SnufferBottle>();
            pan.SnufferBottleObject.BootleInside = Obj("BootleInside", bottle.transform).transform;
            var tw = Obj("Tweezers", go.transform).AddComponent<Tweezers>();
            tw.LeftArm = Obj("LeftArm", tw.transform).transform; tw.RightArm = Obj("RightArm", tw.transform).transform;
            tw.Vile = Obj("Vile", go.transform).transform; Obj("VileBottom", tw.Vile);
            tw.GoldNuggetDestinationPoint = Obj("GoldNuggetDestinationPoint", tw.Vile).transform;
            pan.TweezersObject = tw;
            bottle.SetActive(false); tw.gameObject.SetActive(false); tw.Vile.gameObject.SetActive(false);
            return pan;
        }

        // A lump the pan spawns: ground, or gold still in its dirt (child 0) until washed.
        static GameObject PanLump(string name, bool gold)
        {
            var go = Engine.CreatePrefab(name);
            go.layer = LayerMask.NameToLayer("GoldPanning");
            go.transform.localScale = Vector3.one * 0.03f;
            go.AddComponent<Rigidbody>().drag = 10f; // held back by the water
            go.AddComponent<SphereCollider>().enabled = !gold;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            if (gold)
            {
                var dirt = Obj("Dirt", go.transform);
                dirt.AddComponent<SphereCollider>();
                dirt.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            }
            go.AddComponent<PanningVolume>().IsDirtGold = gold;
            return go;
        }

        // The panning bowl: the gold pan is put in its holder to pan; its water fills from the pump's hose.
        static PanningSystem PanningBowl(Vector3 pos)
        {
            var go = Box("PanningSystem", pos, new Vector3(1.2f, 0.4f, 1.2f), "Pickable");
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<Animation>();
            var pump = GameObject.Find("WaterPump");
            if (pump != null)
            {
                var wc = go.AddComponent<WaterConsumer>();
                wc.Producent = pump.GetComponent<WaterStationController>(); wc.Producent._WaterStationConsumerList.Add(wc);
            }
            var ps = go.AddComponent<PanningSystem>();
            ps.PanPosition = Obj("PanPosition", go.transform).transform;
            ps.PanPosition.localPosition = new Vector3(0f, 0.2f, 0f);
            ps.minY = 0.1f; ps.maxY = 0.6f; // the pan's height over the bowl: in its water at the start, lifted out above 0.44 (UpDown)
            ps.PanPositionCamera = Obj("PanPositionCamera", go.transform).transform;
            ps.PanPositionCamera.localPosition = new Vector3(0f, 0.6f, -0.4f);
            ps.PanPositionCamera.gameObject.AddComponent<CabinMouseLook>();
            ps.MeshColliderToBigBowlCollision = Obj("MeshColliderToBigBowlCollision", go.transform);
            ps.WaterParticles = Obj("WaterParticles", go.transform);
            var water = Obj("BowlWater", go.transform);
            water.transform.localPosition = new Vector3(0f, 0.2f, 0f);
            water.layer = LayerMask.NameToLayer("Water");
            var wbox = water.AddComponent<BoxCollider>();
            wbox.isTrigger = true; wbox.size = new Vector3(1f, 0.4f, 1f);
            water.AddComponent<WaterInPan>();
            HolderPart<Holder>("GoldPanHolder", go.transform, Holder.HolderType.GoldPan, new Vector3(0f, 0f, -0.8f));
            return ps;
        }
    }
}
