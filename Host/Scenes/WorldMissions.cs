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
            Obj("MissionManager").AddComponent<MissionManager>().gameObject.AddComponent<GoldDiggerS.SaveMe>().SaveID = "MissionManager";
            MsDemoMission(Obj("MissionDemo"));
            MsInGameMenus(Obj("InGameMenu"));
        }

        // The demo mission's targets: machines stand as inactive placeholders (their own logic does not run),
        // markers are live objects the player can walk into.
        static void MsDemoMission(GameObject go)
        {
            var parts = Obj("MissionTargets");
            parts.SetActive(false);
            var marks = Obj("MissionMarkers").transform;
            var m = go.AddComponent<MissionDemo>();
            T Part<T>(string name) where T : Component { return Obj(name, parts.transform).AddComponent<T>(); }
            T Mark<T>(string name) where T : Component { var o = Obj(name, marks); o.AddComponent<SphereCollider>().radius = 2f; return o.AddComponent<T>(); }
            GameObject Rope(string name) { var r = Part<RopeType2>(name); r.RopeTrommel = Part<RopeTrommel>(name + "Trommel"); return r.gameObject; }
            Hook_Rope Hook(string name) { var h = Part<Hook_Rope>(name); h.FixedObject = Obj(name + "Fixed", parts.transform); return h; }
            m.MyPickup = Part<Pickup>("MyPickup");
            m.MyMobileWashplant = Part<MobileWashplant>("MyMobileWashplant");
            m.MyExcavator = Part<Koparka>("MyExcavator");
            m.MyExcavator.Digging.ShovelBoxCollider = Part<BoxCollider>("Shovel");
            m.MyMagnetiteSeparator = Part<MagnetiteSeparator>("MyMagnetiteSeparator");
            m.MyGoldPan = Part<GoldPan>("MyGoldPan");
            m.MyPanningSystem = Part<PanningSystem>("MyPanningSystem");
            m.FuelTank = Part<FuelTankQuest>("FuelTank");
            m.MyLoader = Part<Ladowarka>("MyLoader");
            m.BucketWithGold = Part<Bucket>("BucketWithGold");
            m.FuelFilter = Part<CheckAndRepair>("FuelFilter");
            m.PowerRopeFat = Rope("PowerRopeFat"); m.WaterRopeFat = Rope("WaterRopeFat"); m.PowerRopeThin = Rope("PowerRopeThin");
            m.WaterRopeThin1 = Rope("WaterRopeThin1"); m.WaterRopeThin2 = Rope("WaterRopeThin2");
            m.SteelRope1 = Hook("SteelRope1"); m.SteelRope2 = Hook("SteelRope2"); m.SteelRope3 = Hook("SteelRope3"); m.SteelRope4 = Hook("SteelRope4");
            foreach (var n in new[] { "PowerGenerator", "WaterStation", "Bucket1", "Bucket2", "Bucket3", "MyWaterFilter", "BLACKSMITH_PROPS" })
                typeof(MissionDemo).GetField(n).SetValue(m, Obj(n, parts.transform));
            m.DirtToLoaderPlace = Obj("DirtToLoaderPlace", parts.transform).transform;
            m.Town = Mark<Marker>("Town"); m.Smith = Mark<Marker>("Smith"); m.TentRiverMarker = Mark<Marker>("TentRiverMarker");
            m.NearWater = Mark<Marker>("NearWater"); m.NearFuelTank = Mark<Marker>("NearFuelTank");
            m.Allotment1Marker = Mark<Marker>("Allotment1Marker").gameObject;
            foreach (var n in new[] { "WarehouseMarker", "FactoryMarker", "TentMarker", "NearMobileWashplant", "WaterRopeInWater" })
                typeof(MissionDemo).GetField(n).SetValue(m, Mark<Marker>(n).gameObject);
            m.MobileWashplantPlace = Mark<PutItemMarker>("MobileWashplantPlace"); m.FuelTankPlace = Mark<PutItemMarker>("FuelTankPlace");
            m.MobileGeneratorPlace = Mark<PutItemMarker>("MobileGeneratorPlace"); m.MagnetiteSeparatorPlace = Mark<PutItemMarker>("MagnetiteSeparatorPlace");
            m.NearWaterWaterStationPlace = Mark<PutItemMarker>("NearWaterWaterStationPlace");
            float x = 10f;
            foreach (Transform t in marks) { t.position = new Vector3(x, 0f, -60f); x += 10f; }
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
