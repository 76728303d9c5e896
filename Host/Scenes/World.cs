// Builder of Build_Stream_Main's core (helper "player"): camera, player, ground, HUD, PDA, prompts, utils, holders, teleport points, map.
using System;
using System.Reflection;
using GoldDigger;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void WorldCore()
        {
            var ground = Obj("Ground");
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.AddComponent<BoxCollider>().size = new Vector3(4000f, 1f, 4000f);
            ground.layer = LayerMask.NameToLayer("StaticGeometry");

            var player = Obj("Player");
            player.tag = "Player";
            player.transform.position = new Vector3(0f, 0f, 0f);
            var body = player.AddComponent<Rigidbody>();
            var capsule = player.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 0.9f, 0f); capsule.height = 1.8f; capsule.radius = 0.3f;
            capsule.sharedMaterial = new PhysicMaterial("Player") { dynamicFriction = 0f, staticFriction = 0f, frictionCombine = PhysicMaterialCombine.Minimum }; // the walker does its own braking
            player.AddComponent<AudioSource>();
            player.AddComponent<SaveSystem.SaveMe>().SaveID = "Player";
            var p = player.AddComponent<Player>();
            CoreFill(p, player.transform, "PlayerRope");
            var shovel = ShovelTool(); // the gold helper's hand shovel (AllotmentGold.cs)
            var torch = Engine.CreatePrefab("Torch");
            torch.AddComponent<PlayerTool>().ToolType = PlayerTool.EPlayerToolType.TORCH;
            p.Tools = new[] { shovel, torch };
            p.PlayerTorch.enabled = false;
            var walker = player.AddComponent<RigidbodyFPSWalker>();
            walker.Footstep = player.AddComponent<FMODUnity.StudioEventEmitter>();
            player.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseX;
            player.AddComponent<GravityGun>();
            player.AddComponent<ToolGun>();

            var camera = Obj("Main Camera", player.transform);
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            camera.AddComponent<Camera>();
            Obj("HUD Camera", camera.transform).AddComponent<Camera>();
            camera.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseY;
            camera.AddComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = false;
            camera.AddComponent<FadeCamera>();

            var es = Obj("EventSystem");
            es.AddComponent<EventSystem>();
            es.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
            Obj("Utils").AddComponent<Utils>().OutlineMaterialHolder = new Material(Shader.Find("Standard"));
            Obj("HolderObjectsManager").AddComponent<HolderObjectsManager>();

            var canvas = Obj("HUD");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<AudioSource>();
            canvas.AddComponent<CanvasGroup>();
            var hud = canvas.AddComponent<HUD>();
            CoreFill(hud, canvas.transform);
            hud.FuelingPanel = UiObj("FuelingPanel", canvas.transform).AddComponent<FuelingPanel>(); // a machine's tank filling from a jerry can
            CoreFill(hud.FuelingPanel, hud.FuelingPanel.transform);
            UiObj("Label", hud.FuelingPanel.transform).AddComponent<Text>();
            var entry = UiObj("Entry", hud.MyControlsPanel.Controls.transform);
            foreach (var n in new[] { "Icon", "Label", "Line", "Special" }) Obj(n, entry.transform);
            entry.transform.GetChild(0).gameObject.AddComponent<Image>();
            entry.transform.GetChild(1).gameObject.AddComponent<Text>();
            hud.MyControlsPanel.Entries.Add(entry);
            var tools = new RectTransform[p.Tools.Length + 1];
            for (int i = 0; i < tools.Length; i++) { tools[i] = UiObj("Tool" + i, hud.MyToolsPanel.ToolCanvas.transform).GetComponent<RectTransform>(); Obj("Outline", tools[i]); }
            hud.MyToolsPanel.Tools = tools;
            hud.MyOrbitPanel.LastMachineHUD = -1;
            var orbits = new[] { typeof(PickupOrbit), typeof(ExcavatorOrbit), typeof(LoaderOrbit), typeof(DozerOrbit), typeof(DumpTruckOrbit), typeof(DozerDrillOrbit), typeof(FrankensteinOrbit) };
            hud.MyOrbitPanel.MachinesHUD = new GameObject[orbits.Length];
            for (int i = 0; i < orbits.Length; i++)
            {
                var o = UiObj(orbits[i].Name, canvas.transform);
                var orbit = o.AddComponent(orbits[i]);
                CoreFill(orbit, o.transform);
                if (orbit is PickupOrbit po) for (int g = 0; g < 6; g++) po.GearBox.GearboxImages.Add(UiObj("Gear" + g, o.transform));
                hud.MyOrbitPanel.MachinesHUD[i] = o;
            }

            var pda = Obj("PDA", canvas.transform);
            var pdaManager = pda.AddComponent<PDAManager>();
            pdaManager.MessagesParent = Obj("Messages", pda.transform).transform;
            var msg = Engine.CreatePrefab("PDAMessage");
            CoreFill(msg.AddComponent<PDAMessageView>(), msg.transform);
            pdaManager.MessagePrefab = msg.GetComponent<PDAMessageView>();

            // Places to walk, climb and fall, and things to pick, attach, use and recycle, near the start.
            Box("YardPlatform", new Vector3(-20f, 2f, 0f), new Vector3(6f, 4f, 6f), "StaticGeometry");
            Obj("YardPlatformTop").transform.position = new Vector3(-20f, 4f, 0f);
            Box("YardTower", new Vector3(-40f, 4f, 0f), new Vector3(6f, 8f, 6f), "StaticGeometry");
            Obj("YardTowerTop").transform.position = new Vector3(-40f, 8f, 0f);
            var ladder = Box("YardLadder", new Vector3(10f, 0f, 0f), new Vector3(1f, 4f, 0.4f), "Default");
            ladder.GetComponent<BoxCollider>().center = new Vector3(0f, 2f, 0f);
            ladder.GetComponent<BoxCollider>().isTrigger = true;
            ladder.AddComponent<Ladder>();
            var battery = Box("YardBattery", new Vector3(0f, 1.65f, 5f), new Vector3(0.3f, 0.3f, 0.2f), "Pickable");
            battery.AddComponent<Rigidbody>().isKinematic = true;
            battery.AddComponent<Holdable>().Type = Holder.HolderType.Battery;
            var holder = Box("YardBatteryHolder", new Vector3(3f, 1.65f, 5f), new Vector3(0.4f, 0.3f, 0.3f), "Pickable");
            holder.GetComponent<BoxCollider>().isTrigger = true;
            holder.AddComponent<Holder>().Type = Holder.HolderType.Battery;
            holder.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", holder.transform);
            var wheelHolder = Box("YardWheelHolder", new Vector3(-1.2f, 1.65f, 4.8f), new Vector3(0.6f, 0.3f, 0.6f), "Pickable");
            wheelHolder.GetComponent<BoxCollider>().isTrigger = true;
            wheelHolder.AddComponent<Holder>().Type = Holder.HolderType.PickupWheel;
            wheelHolder.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", wheelHolder.transform);
            var bin = Box("YardRecycleBin", new Vector3(-3f, 0.7f, 4.6f), new Vector3(1f, 1.4f, 1f), "Default");
            bin.GetComponent<BoxCollider>().isTrigger = true;
            bin.AddComponent<RecycleBin>();
            var door = Box("YardDoor", new Vector3(6f, 1.5f, 5f), new Vector3(1f, 2f, 0.1f), "Usable");
            door.AddComponent<Rigidbody>();
            var hinge = door.AddComponent<HingeJoint>();
            var openable = door.AddComponent<OpenableObject>();
            openable.HingeJoint = hinge; openable.SwitchShifter = false;
            var use = door.AddComponent<UseAction>();
            use.Label = PromptLabel.Open; use.MyUseBehaviour = UseBehaviour.Hold; use.UseFunctionName = "Action"; use.ReleaseFunctionName = "ActionRelase";

            var teleports = Obj("PlayerTeleportPoints").AddComponent<PlayerTeleportPoints>();

            // The map: a menu page with the map image (drag, zoom), the player's icon, reset (teleport) and zoom buttons, drill legend.
            var mapGo = Obj("MapMenu");
            mapGo.AddComponent<RectTransform>();
            var map = mapGo.AddComponent<MapMenu>();
            CoreFill(map, mapGo.transform);
            map.MapRect.gameObject.AddComponent<Image>();
            map.MapRect.sizeDelta = new Vector2(1000f, 1000f);
            map.mapDrag = map.MapRect.gameObject.AddComponent<MapDrag>();
            map.mapIconMapAsset = ScriptableObject.CreateInstance<MapIconsMap>();
            map.mapIconMapAsset.maskRectDims = new Vector2(800f, 600f);
            var icon = Engine.CreatePrefab("MapIcon");
            icon.AddComponent<RectTransform>(); icon.AddComponent<Image>(); icon.AddComponent<MapObject>();
            map.mapIconMapAsset.mapIconsPrefab = icon;
            var me = UiObj("Player_MapPos", map.MapRect);
            me.AddComponent<Image>();
            var meIcon = me.AddComponent<MapObject>();
            meIcon.objectTransform = player.transform; meIcon.MapRect = map.MapRect;
            map.playerRect = me.GetComponent<RectTransform>();
            map.resetButton = UiObj("Teleport", mapGo.transform).AddComponent<Button>();
            map.ZoomInButton = UiObj("ZoomIn", mapGo.transform).AddComponent<BoldTextButton>();
            map.ZoomOutButton = UiObj("ZoomOut", mapGo.transform).AddComponent<BoldTextButton>();
            map.DrillData = new Text[7];
            for (int i = 0; i < 7; i++) map.DrillData[i] = UiObj("DrillData" + i, map.DrillPanel.transform).AddComponent<Text>();
            var heat = UiObj("GoldMap_ALLOTMENT I", map.MapRect);
            heat.AddComponent<Image>();
            UiObj("Grid", heat.transform);
            var heatMap = heat.AddComponent<MapObjectTerrain>();
            heat.SetActive(false);
            map.TerrainObjects = new MapObjectTerrain[0];
            map.mapIconMapAsset.GoldMapGrillColors = new[] { Color.black, Color.blue, Color.green, Color.yellow, Color.red };
            map.ParcellNames = new[] { "ALLOTMENT I" };
            map.UpLeft = new Vector3(900f, 100.1f, -400f); map.DownRight = new Vector3(-300f, 100.1f, 800f); // the claim and the town

            // After the other builders: the teleport points follow the area streamers.
            System.Action<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> late = null;
            late = (sc, mode) =>
            {
                if (!mapGo) { UnityEngine.SceneManagement.SceneManager.sceneLoaded -= late; return; }
                if (sc.name == "ALLOTMENT I")
                    foreach (var root in sc.GetRootGameObjects())
                        if (root.GetComponentInChildren<GoldTerrainDigger>())
                        {
                            heatMap.MyTerrain = root.GetComponentInChildren<GoldTerrainDigger>();
                            map.TerrainObjects = new[] { heatMap };
                            heat.SetActive(true);
                        }
                if (sc.name != "Build_Stream_Main" || teleports.MySpawningPoints.Length > 0) return;
                teleports.AreaStreamers = GameObject.FindObjectsOfType<AreaStreamer>();
                teleports.MySpawningPoints = new Transform[teleports.AreaStreamers.Length];
                for (int i = 0; i < teleports.AreaStreamers.Length; i++)
                {
                    var point = Obj(teleports.AreaStreamers[i].sceneName + " Spawn", teleports.transform).transform;
                    point.position = teleports.AreaStreamers[i].transform.position + new Vector3(0f, 0f, -5f);
                    teleports.MySpawningPoints[i] = point;
                }
            };
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += late;
        }

        static GameObject Box(string name, Vector3 position, Vector3 size, string layer)
        {
            var go = Obj(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            go.layer = LayerMask.NameToLayer(layer);
            return go;
        }

        // A child with a RectTransform under a RectTransform (UI), else a plain one.
        static GameObject UiObj(string name, Transform parent)
        {
            var go = Obj(name, parent);
            if (parent is RectTransform) go.AddComponent<RectTransform>();
            return go;
        }

        // Sets a component's unset references to plain new objects named after the field (engine and plug-in types; blank clips),
        // and fills its [Serializable] plain-class fields (HUD panels) the same way.
        static void CoreFill(object target, Transform parent, string skip = null)
        {
            foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.IsNotSerialized || f.Name == skip) continue;
                if (f.FieldType == typeof(AudioClip[]) && ((AudioClip[])f.GetValue(target)).Length == 0) f.SetValue(target, new[] { new AudioClip { name = f.Name } });
                if (f.FieldType == typeof(AudioClip) && !(f.GetValue(target) as AudioClip)) f.SetValue(target, new AudioClip { name = f.Name });
                if (f.FieldType.IsArray) continue;
                var t = f.FieldType;
                var v = f.GetValue(target);
                if (t == typeof(GameObject) && !(v as GameObject)) f.SetValue(target, UiObj(f.Name, parent));
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly != typeof(Player).Assembly && !(v as Component))
                {
                    var go = UiObj(f.Name, parent);
                    f.SetValue(target, t == typeof(Transform) ? go.transform : go.AddComponent(t));
                    if (t == typeof(Rigidbody)) go.AddComponent<FixedJoint>().connectedBody = parent.GetComponentInParent<Rigidbody>(); // a part's body is joined to its machine
                }
                else if (v != null && t.IsClass && t.IsSerializable && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t)
                    && !typeof(System.Collections.IEnumerable).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly)
                    CoreFill(v, UiObj(f.Name, parent).transform);
            }
        }
    }
}
