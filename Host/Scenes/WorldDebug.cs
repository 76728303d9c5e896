// Builder of Build_Stream_Main's streaming and debug part (helper "env"): area streamers of the claim and the town,
// reflection probes, culling root, cheats, capture camera, balance sheet.
using GoldDigger;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void WorldDebug()
        {
            var areas = Obj("AreaStreamers");
            areas.SetActive(false);
            // Load boxes: the start claim around the spawn, the town 600 m north, the claim ALLOTMENT II 600 m south.
            foreach (var (scene, z) in new[] { ("ALLOTMENT I", 0f), ("Town", 600f), ("ALLOTMENT II", -600f) })
            {
                var area = Obj(scene, areas.transform);
                area.transform.position = new Vector3(0f, 0f, z);
                Obj("Load", area.transform).AddComponent<BoxCollider>().size = new Vector3(300f, 200f, 300f);
                var streamer = area.AddComponent<AreaStreamer>();
                streamer.sceneName = scene;
                var gameplay = GameObject.Find(scene + " Gameplay"); // the area's gameplay objects (WorldEconomy's depots)
                if (gameplay != null) streamer.GameplayObjects = gameplay.transform;
                Obj("Probe", area.transform).AddComponent<BakeReflectionProbes>();
            }
            areas.SetActive(true);
            // The town's terrains (the mesh LOD stands in for the one in its area group) with their resolution reducer; the
            // LOD tiles under their culling group: one ahead of the spawn, one far behind it.
            var town = Obj("TownTerrain", Obj("Area_Town").transform);
            var east = Obj("TownTerrain_East", town.transform.parent);
            town.transform.position = new Vector3(-100f, 0f, 500f);
            east.transform.position = new Vector3(100f, 0f, 500f);
            foreach (var t in new[] { town, east })
                t.AddComponent<Terrain>().terrainData = new TerrainData { heightmapResolution = 33, size = new Vector3(200f, 50f, 200f) };
            town.AddComponent<AreaGroup>();
            town.AddComponent<ReduceTerrainResolution>();
            var lod = Obj("MeshTerrainLOD", town.transform);
            foreach (var (tile, z) in new[] { ("Tile_Ahead", 60f), ("Tile_Behind", -1500f) })
            {
                var t = Rendered(tile, lod.transform);
                t.transform.position = new Vector3(0f, 0f, z);
                t.AddComponent<MeshFilter>();
            }
            town.AddComponent<AreaCullingGroup>();
            Obj("ReflectionProbeManager").AddComponent<ReflectionProbeManager>();
            Obj("RootCullingGroups").AddComponent<RootCullingGroups>();

            var cheats = Obj("CheatManager");
            cheats.AddComponent<CheatManager>();
            var capture = Obj("CaptureManager");
            Obj("CaptureCamera", capture.transform).AddComponent<Camera>();
            capture.AddComponent<CaptureManager>();
            Obj("BalanceSheetManager").AddComponent<BalanceSheetManager>();
        }
    }
}
