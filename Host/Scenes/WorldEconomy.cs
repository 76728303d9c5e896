// Builder part of Build_Stream_Main (helper "economy"): clock and money managers, statistics, laptop data, workers, pop-up panels.
using System;
using System.Reflection;
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void WorldEconomy()
        {
            var eco = Obj("Economy");
            eco.AddComponent<GameStateManager>().Season = 1; // the first season (the hotel's next season sets 2)
            eco.AddComponent<Finance>().GoldPrices = ScriptableObject.CreateInstance<GoldPrices>();
            eco.AddComponent<GameStatistics>();
            var laptopData = eco.AddComponent<LaptopGlobalManager>();
            var claims = Obj("Claims");
            claims.SetActive(false); // placeholders of claims whose areas are not loaded: their ownership flags only
            laptopData.LotList.Add(Lot(ClaimGameplay("ALLOTMENT II", new Vector3(0f, 0f, -600f)), "ALLOTMENT II", 5000, 1000)); // its area 600 m south, with a machine depot
            laptopData.LotList.Add(Lot(claims.transform, "ALLOTMENT III", 50000, 2000));
            var depot = Obj("TownDepot");
            depot.transform.position = new Vector3(20f, 0f, 600f); // in the town
            var d = depot.AddComponent<Depot>();
            d.DepotName = "DEPOT_TOWN";
            foreach (var type in new[] { DepotPlace.DepotType.AllItems, DepotPlace.DepotType.BigItems })
            {
                var place = Obj(type + "Place", depot.transform);
                place.transform.localPosition = new Vector3(d.DepotPlaces.Count * 4f, 1f, 0f);
                place.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
                d.DepotPlaces.Add(place.AddComponent<DepotPlace>());
                d.DepotPlaces[d.DepotPlaces.Count - 1].Type = type;
            }
            laptopData.Depots.Add(new PartDepot { Name = "DEPOT_TOWN", PartDepots = d });
            var part = Engine.CreatePrefab("AirFilter");
            part.AddComponent<Rigidbody>().mass = 2f;
            part.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            part.AddComponent<SellableObject>();
            laptopData.RepairableParts.Add(new BuyablePart { PartName = "AirFilter", Price = 200, PartPrefab = part });
            var shovel = Item("UI_SHOP_SHOVEL", ItemDescriptor.EItemCategory.TOOLS, 40, false); // the town shop's tool, bought back on the laptop
            laptopData.Tools.Add(new BuyablePart { PartName = "UI_SHOP_SHOVEL", Price = 40, PartPrefab = shovel.ItemPrefab });
            foreach (var (name, item, price) in MachineKinds) // each kind of machine of the shops and claims, under its sale card's name and price
            {
                var machine = Engine.CreatePrefab(name);
                machine.AddComponent<Rigidbody>();
                machine.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
                var machineSell = machine.AddComponent<SellableObject>();
                machineSell.OrginalPrefabName = name;
                machineSell.MyDescriptor = new ItemDescriptor { ItemPrefab = machine, ItemName = item, ItemDescription = item, price = price, ItemCategory = ItemDescriptor.EItemCategory.MACHINE };
                laptopData.Machines.Add(new BuyablePart { PartName = item, Price = price, PartPrefab = machine });
            }
            // The town's gameplay objects (shown by the Town streamer while the town is loaded): the machine store's depot.
            var townGameplay = Obj("Town Gameplay");
            machineStore = Obj("MachineStore", townGameplay.transform).AddComponent<Depot>();
            machineStore.DepotName = "TRANSPORT_GUI_MACHINE_STORE_NAME";
            machineStore.transform.position = new Vector3(30f, 0f, 640f);
            var storePlace = Obj("MachinePlace", machineStore.transform);
            storePlace.transform.localPosition = Vector3.up;
            storePlace.AddComponent<BoxCollider>().size = new Vector3(6f, 3f, 8f);
            machineStore.DepotPlaces.Add(storePlace.AddComponent<DepotPlace>());
            machineStore.DepotPlaces[0].Type = DepotPlace.DepotType.AllMachines;
            // The start claim's gameplay objects: its machine depot and its ownership flag (a placeholder terrain, never woken).
            var startClaim = Obj("ALLOTMENT I", ClaimGameplay("ALLOTMENT I", new Vector3(-60f, 0f, 60f)));
            startClaim.AddComponent<GoldTerrainDigger>().IsOwner = true;
            // The start claim, rented: its flag and, once its area is loaded, the terrain dug there.
            var startLot = Lot(null, "ALLOTMENT I", 2000, 500, startClaim);
            startLot.TerrainObjectName = "Terrain_Allotment_01";
            startLot.IsRented = true;
            laptopData.LotList.Insert(0, startLot);
            Action<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> claimLoaded = null;
            claimLoaded = (sc, mode) =>
            {
                if (!startClaim) { UnityEngine.SceneManagement.SceneManager.sceneLoaded -= claimLoaded; return; }
                if (sc.name == "ALLOTMENT I") foreach (var root in sc.GetRootGameObjects()) if (root.GetComponent<GoldTerrainDigger>()) startLot.Terrains.Add(root);
            };
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += claimLoaded;
            var blueprint = Engine.CreatePrefab("BlueprintPumpRepair");
            blueprint.AddComponent<Blueprint>();
            laptopData.Blueprints.Add(new BuyablePart { PartName = "BlueprintPumpRepair", Price = 300, PartPrefab = blueprint });
            var workers = eco.AddComponent<WorkersManager>();
            workers.TimeToGenerateNewMin = 0.05f; workers.TimeToGenerateNewMax = 0.1f; // game hours to the next candidate
            workers.MinSalary = 100f; workers.MaxSalary = 300f; workers.MinWorkTime = 6; workers.MaxWorkTime = 10;
            workers.MenToWomen = 0.3f; workers.UniqueCardsPct = 0.1f;
            eco.AddComponent<GoldDiggerS.SaveMe>().SaveID = "Economy";
            var canvas = Obj("EconomyCanvas");
            canvas.AddComponent<Canvas>();
            var panel = Obj("TogglablePanel", canvas.transform);
            EcoFill(panel.AddComponent<TogglablePanel>(), panel.transform);
            Window<ShopGUI>("Window", panel.transform);
            EcoFill(Window<MoneyEventGUI>("MoneyEvent", canvas.transform), null);
        }

        static Depot machineStore;

        // A claim area's gameplay objects: its machine depot at the place given and its ownership flags (placeholder terrains, never woken).
        static Transform ClaimGameplay(string name, Vector3 depotAt)
        {
            var claimGameplay = Obj(name + " Gameplay");
            var claimDepot = Obj("ClaimDepot", claimGameplay.transform).AddComponent<Depot>();
            claimDepot.DepotName = name;
            claimDepot.transform.position = depotAt;
            var claimPlace = Obj("MachinePlace", claimDepot.transform);
            claimPlace.transform.localPosition = Vector3.up;
            claimPlace.AddComponent<BoxCollider>().size = new Vector3(6f, 3f, 8f);
            claimDepot.DepotPlaces.Add(claimPlace.AddComponent<DepotPlace>());
            claimDepot.DepotPlaces[0].Type = DepotPlace.DepotType.AllMachines;
            var claimFlags = Obj("ClaimFlags", claimGameplay.transform);
            claimFlags.SetActive(false);
            return claimFlags.transform;
        }

        static LotDescriptor Lot(Transform parent, string name, int price, int rent, GameObject terrain = null)
        {
            if (terrain == null) (terrain = Obj(name, parent)).AddComponent<GoldTerrainDigger>();
            return new LotDescriptor { LotName = name, TerrainObjectName = name, Terrains = new System.Collections.Generic.List<GameObject> { terrain },
                Price = price, RentPrice = rent, LotArea = 100, Story = name, Owner = "CLAIM_OWNER", ExpectedAmountOfGold = "", DirtnessOfTheParcel = "", WaterSource = "" };
        }

        // A pop-up window: CanvasGroup, first child as the window body (ShopGUI.Init reads GetChild(0)).
        static T Window<T>(string name, Transform parent) where T : Component
        {
            var go = Obj(name, parent);
            go.AddComponent<CanvasGroup>();
            Obj("Body", go.transform);
            return go.AddComponent<T>();
        }

        // A button with the game's BoldTextButton look and a label.
        static Button EcoButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick = null)
        {
            var go = Obj(name, parent);
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            Obj("Text", go.transform).AddComponent<Text>().text = name;
            go.AddComponent<BoldTextButton>();
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        // Sets a component's unset references to plain new objects named after the field: UnityEngine types,
        // and the UI widgets BoldTextButton and PromptGUI (filled the same way).
        static void EcoFill(Component target, Transform parent, int depth = 0)
        {
            parent = parent ?? target.transform;
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsNotSerialized || f.GetCustomAttribute<HideInInspector>() != null) continue;
                    var t = f.FieldType;
                    var v = f.GetValue(target) as UnityEngine.Object;
                    if (v) continue;
                    if (t == typeof(GameObject)) f.SetValue(target, Obj(f.Name, parent));
                    else if (t == typeof(BoldTextButton) || t == typeof(Button)) f.SetValue(target, t == typeof(Button) ? EcoButton(f.Name, parent) : (object)EcoButton(f.Name, parent).GetComponent<BoldTextButton>());
                    else if (t == typeof(PromptGUI) && depth < 2) { var p = Obj(f.Name, parent).AddComponent<PromptGUI>(); EcoFill(p, null, depth + 1); f.SetValue(target, p); }
                    else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))
                    {
                        var go = Obj(f.Name, parent);
                        f.SetValue(target, t == typeof(Transform) ? go.transform : go.AddComponent(t));
                    }
                }
        }
    }
}
