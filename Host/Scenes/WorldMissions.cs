// Builder part of Build_Stream_Main (helper "missions"): mission manager, the demo mission and its targets, achievements, in-game menu.
using System.Collections.Generic;
using System.Linq;
using GoldDigger;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void WorldMissions()
        {
            Obj("ClipsManager").AddComponent<ClipsManager>();
            Obj("AchievementsManager").AddComponent<AchievementsManager>();
            var manager = Obj("MissionManager");
            manager.AddComponent<MissionManager>();
            manager.AddComponent<GoldDiggerS.SaveMe>().SaveID = "MissionManager";
            MsDemoMission(Obj("MissionDemo"), manager);
            MsInGameMenus(Obj("InGameMenu"));
        }

        // The demo mission's targets are the claim's machines and things. The game holds them among the claim's gameplay objects in
        // this scene; here the claim's builders make them in ALLOTMENT I, so the manager, the demo and its markers wake (MissionDemo.Awake
        // reads the targets, MissionManager.Awake finds the mission) when the claim has loaded, as the game loads it before play
        // (LevelLoadingManager.LoadMission). Targets the claim lacks are built among its gameplay objects, the smith's props among
        // the town's; the markers stand where each objective sends the player.
        static void MsDemoMission(GameObject go, GameObject manager)
        {
            go.SetActive(false); manager.SetActive(false);
            var marks = Obj("MissionMarkers").transform;
            marks.gameObject.SetActive(false);
            var claim = GameObject.Find("ALLOTMENT I Gameplay").transform;
            var m = go.AddComponent<MissionDemo>();
            T Mark<T>(string name) where T : Component { var o = Obj(name, marks); o.AddComponent<SphereCollider>().radius = 2f; return o.AddComponent<T>(); }
            GameObject Rope(string name, float x, Holder.HolderType type, System.Type kind = null) { var r = CableDrum(name, new Vector3(x, 0f, 50f), type, kind); r.transform.SetParent(claim, true); return r.gameObject; }
            // a steel rope: coiled (FixedObject, picked up; hooked to a ShovelRopeHolder it lays the rope, PhysicObject, between its two ends:
            // Hook_Up in that holder, Hook_Down in the hand); each end's joint to the other has the rope's length for its limit, which
            // ShovelRopeHolder.CanAttach measures by (left free: the stand-in engine would hold a Limited joint's end fast)
            Hook_Rope Hook(string name, float z)
            {
                var go = Obj(name, claim); go.SetActive(false);
                var h = go.AddComponent<Hook_Rope>();
                h.FixedObject = Box(name + "Fixed", new Vector3(23.5f, 0.3f, z), Vector3.one * 0.5f, "Pickable"); h.FixedObject.transform.SetParent(h.transform, true);
                h.FixedObject.AddComponent<Rigidbody>();
                (h.FixedHoldable = h.FixedObject.AddComponent<CleanHoldable>()).Type = Holder.HolderType.ShovelRope;
                h.PhysicObject = Obj("PhysicObject", h.transform); h.PhysicObject.SetActive(false);
                ShovelRopeHoldable End(string n) { var e = Box(n, new Vector3(23.5f, 0.3f, z), Vector3.one * 0.3f, "Pickable"); e.transform.SetParent(h.PhysicObject.transform, true); e.AddComponent<Rigidbody>(); var r = e.AddComponent<ShovelRopeHoldable>(); r.Type = Holder.HolderType.ShovelRope; return r; }
                h.Hook_Down = End("Hook_Down"); h.Hook_Up = End("Hook_Up");
                foreach (var (a, b) in new[] { (h.Hook_Down, h.Hook_Up), (h.Hook_Up, h.Hook_Down) })
                { var j = a.gameObject.AddComponent<ConfigurableJoint>(); j.connectedBody = b.GetComponent<Rigidbody>(); j.linearLimit = new SoftJointLimit { limit = 10f }; }
                go.SetActive(true);
                return h;
            }
            var tank = Box("QuestFuelTank", new Vector3(20f, 1f, 56f), new Vector3(2f, 2f, 4f), "Pickable");
            tank.transform.SetParent(claim, true);
            tank.AddComponent<Rigidbody>();
            RopeHooks(tank.transform, 0.8f, 1.2f, 2.2f); // above its ends' corners
            tank.SetActive(false); // asleep until the mission wakes: its Start then finds the excavator's shovel hooks (MissionDemo.Awake sets MyExcavator)
            m.FuelTank = tank.AddComponent<FuelTankQuest>();
            m.PowerRopeFat = Rope("PowerRopeFat", 24f, Holder.HolderType.RopePowerFat); m.WaterRopeFat = Rope("WaterRopeFat", 26f, Holder.HolderType.WaterRopeFat, typeof(WaterBigRopeType2));
            // the big hose's filter place on its drum (RopeTrommel moves it to the hose's end, into the plug's own WaterFilterPlace)
            Obj("WaterFilterPlace", m.WaterRopeFat.GetComponent<RopeType2>().StartPlug.transform);
            var filterPlace = HolderPart<RepairHolder>("FilterHolder", Obj("WaterFilterPlace", m.WaterRopeFat.transform.Find("Drum")).transform, Holder.HolderType.WaterPumpWaterFilter, Vector3.zero);
            filterPlace.gameObject.AddComponent<MeshRenderer>();
            var fitted = Obj("Filter", filterPlace.transform); // the filter as it sits there, shown once one is put in
            fitted.AddComponent<BoxCollider>();
            (filterPlace.ObjectInHolder = fitted.AddComponent<RepairHoldable>()).Type = Holder.HolderType.WaterPumpWaterFilter;
            fitted.SetActive(false);
            m.WaterRopeThin2 = Rope("WaterRopeThin2", 28f, Holder.HolderType.WaterRopeThin);
            m.SteelRope1 = Hook("SteelRope1", 53f); m.SteelRope2 = Hook("SteelRope2", 54f); m.SteelRope3 = Hook("SteelRope3", 55f); m.SteelRope4 = Hook("SteelRope4", 56f); // by the tank, on the side the excavator comes up
            m.MyWaterFilter = Box("WaterFilter", new Vector3(30f, 0.3f, 50f), Vector3.one * 0.4f, "Pickable");
            m.MyWaterFilter.transform.SetParent(claim, true);
            m.MyWaterFilter.AddComponent<Rigidbody>().isKinematic = true;
            m.MyWaterFilter.AddComponent<WaterFilter>().Type = Holder.HolderType.WaterPumpWaterFilter;
            m.BLACKSMITH_PROPS = Box("BLACKSMITH_PROPS", new Vector3(-8f, 0.5f, 595f), Vector3.one, "Default");
            m.BLACKSMITH_PROPS.transform.SetParent(GameObject.Find("Town Gameplay").transform, true);
            m.Town = Mark<Marker>("Town"); m.Smith = Mark<Marker>("Smith"); m.TentRiverMarker = Mark<Marker>("TentRiverMarker");
            m.NearWater = Mark<Marker>("NearWater"); m.NearFuelTank = Mark<Marker>("NearFuelTank");
            m.Allotment1Marker = Mark<Marker>("Allotment1Marker").gameObject;
            m.WarehouseMarker = Obj("WarehouseMarker", marks); // no objective sends the player there: a place, not a marker
            foreach (var n in new[] { "FactoryMarker", "TentMarker", "NearMobileWashplant", "WaterRopeInWater" })
                typeof(MissionDemo).GetField(n).SetValue(m, Mark<Marker>(n).gameObject);
            m.MobileWashplantPlace = Mark<PutItemMarker>("MobileWashplantPlace"); m.FuelTankPlace = Mark<PutItemMarker>("FuelTankPlace");
            m.MobileGeneratorPlace = Mark<PutItemMarker>("MobileGeneratorPlace"); m.MagnetiteSeparatorPlace = Mark<PutItemMarker>("MagnetiteSeparatorPlace");
            m.NearWaterWaterStationPlace = Mark<PutItemMarker>("NearWaterWaterStationPlace");
            m.DirtToLoaderPlace = Obj("DirtToLoaderPlace", marks).transform;
            Mark<Marker>("Marker").transform.SetParent(m.DirtToLoaderPlace, false);
            m.Town.transform.position = new Vector3(0f, 0f, 580f); m.Smith.transform.position = new Vector3(-5f, 0f, 592f);
            m.FactoryMarker.transform.position = new Vector3(0f, 0f, 300f); m.WarehouseMarker.transform.position = new Vector3(22f, 0f, 52f);
            m.NearFuelTank.transform.position = tank.transform.position + new Vector3(0f, -1f, -6f);
            m.FuelTankPlace.ItemToPutHere = tank;
            // the tank's hose and nozzle (marker 58) on its side toward the loader once on FuelTankPlace, the hose long enough for the loader's filler
            FuelRope("FuleRope (1)", "TankNozzle", tank.transform, tank.transform.position + new Vector3(1.1f, -1f, 0f), 8f);
            tank.AddComponent<OutlineData>().Rotatable = false; // carried upright, its hose's side kept toward the loader
            System.Action<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> wake = null;
            wake = (sc, mode) =>
            {
                if (!go) { UnityEngine.SceneManagement.SceneManager.sceneLoaded -= wake; return; }
                if (sc.name == "Town") manager.SetActive(true); // a game continued in the town: the manager wakes without the demo
                if (sc.name != "ALLOTMENT I" || manager.activeSelf) return;
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= wake;
                var roots = sc.GetRootGameObjects();
                GameObject Real(string n) { return System.Array.Find(roots, r => r.name == n); }
                void At(Component marker, GameObject real, Vector3 offset) { marker.transform.position = real.transform.position + offset; }
                m.MyPickup = Real("Pickup").GetComponent<Pickup>();
                m.MyMobileWashplant = Real("MobileWashplant").GetComponent<MobileWashplant>();
                m.MyExcavator = Real("Koparka").GetComponent<Koparka>();
                m.MyMagnetiteSeparator = Real("MagnetiteSeparator").GetComponent<MagnetiteSeparator>();
                m.MyGoldPan = Real("GoldPan").GetComponent<GoldPan>();
                m.MyPanningSystem = Real("PanningSystem").GetComponent<PanningSystem>();
                m.MyLoader = Real("Loader").GetComponent<Ladowarka>();
                m.FuelFilter = Real("NewFuelFilter").GetComponent<CheckAndRepair>(); // the spare: the one to pick and fit
                m.BucketWithGold = Real("PanBucket").GetComponent<Bucket>();
                m.PowerRopeThin = Real("PowerCable"); m.WaterRopeThin1 = Real("WaterHose");
                m.PowerGenerator = Real("MobileGenerator"); m.WaterStation = Real("WaterPump");
                m.Bucket1 = Real("Bucket"); m.Bucket2 = Real("SeparatorBucket1"); m.Bucket3 = Real("SeparatorBucket2");
                m.MobileWashplantPlace.ItemToPutHere = m.MyMobileWashplant.gameObject; m.MobileGeneratorPlace.ItemToPutHere = m.PowerGenerator;
                m.MagnetiteSeparatorPlace.ItemToPutHere = m.MyMagnetiteSeparator.gameObject; m.NearWaterWaterStationPlace.ItemToPutHere = m.WaterStation;
                var terrain = GameObject.FindWithTag("DynamicTerrain").GetComponent<Terrain>();
                m.Allotment1Marker.transform.position = terrain.transform.position + new Vector3(terrain.terrainData.size.x / 2f, 10f, terrain.terrainData.size.z / 2f);
                At(m.DirtToLoaderPlace, m.Allotment1Marker, new Vector3(5f, 0f, 5f));
                var creek = m.WaterStation.GetComponent<WaterStationController>()._ropeWaterIn.gameObject;
                At(m.NearWater, creek, Vector3.zero); At(m.WaterRopeInWater.transform, creek, Vector3.zero);
                At(m.NearWaterWaterStationPlace, m.WaterStation, Vector3.zero);
                At(m.TentRiverMarker, m.BucketWithGold.gameObject, new Vector3(1.5f, 0f, 0f));
                At(m.TentMarker.transform, m.PowerGenerator, new Vector3(2f, 0f, 0f));
                At(m.NearMobileWashplant.transform, m.MyMobileWashplant.gameObject, new Vector3(0f, 0f, -6f));
                At(m.MobileWashplantPlace, m.MyMobileWashplant.gameObject, new Vector3(0f, 0f, 8f)); // ahead of its hitch: the pickup pulls it there
                At(m.MobileGeneratorPlace, m.MyMobileWashplant.gameObject, new Vector3(-3f, 0f, 8f));
                At(m.MagnetiteSeparatorPlace, m.MyMobileWashplant.gameObject, new Vector3(3f, 0f, 8f));
                At(m.FuelTankPlace, m.MyLoader.gameObject, new Vector3(-5f, 0f, 0f));
                marks.gameObject.SetActive(true); go.SetActive(true); manager.SetActive(true); tank.SetActive(true);
            };
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += wake;
        }

        // InGameMenuManager: the Failed / Complete / Pause panels (MissionManager.FailMission opens Failed).
        static void MsInGameMenus(GameObject go)
        {
            go.AddComponent<Canvas>();
            var manager = go.AddComponent<InGameMenuManager>();
            var buttons = new[] { new[] { "MENU_BUTTON_RESTART_LEVEL", "MENU_BUTTON_MAIN_MENU" }, new[] { "MENU_BUTTON_CONTINUE", "MENU_BUTTON_RESTART_LEVEL" }, new[] { "MENU_BUTTON_RESUME", "MENU_BUTTON_MAIN_MENU" } };
            var actions = new Dictionary<string, UnityAction> { { "MENU_BUTTON_RESTART_LEVEL", manager.RestartLevel }, { "MENU_BUTTON_MAIN_MENU", manager.MainMenu },
                { "MENU_BUTTON_CONTINUE", manager.Continue }, { "MENU_BUTTON_RESUME", manager.Resume } };
            manager.Menus = new InGameMenu[3];
            for (int i = 0; i < 3; i++)
            {
                var type = (InGameMenuType)i;
                var panel = Obj(type + "Menu", go.transform);
                manager.Menus[i] = new InGameMenu { MenuType = type, MenuObject = panel, Title = MsLabel(Obj("Title", panel.transform), "MISSION_HUD_" + type.ToString().ToUpper()),
                    Description = MsLabel(Obj("Description", panel.transform), ""), Buttons = buttons[i].Select(k => SpButton(panel.transform, k, actions[k])).ToArray() };
            }
        }

        static Text MsLabel(GameObject go, string text)
        {
            var t = go.AddComponent<Text>();
            t.text = text;
            return t;
        }
    }
}
