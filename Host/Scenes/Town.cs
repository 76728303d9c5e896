// Builder of Town (helper "economy"), 600 m north of the start claim: laptop (bank, exchange, shop, parts, workers), smith, town shop with cash register, bed, hotel.
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void Town()
        {
            var laptop = Usable("Laptop", new Vector3(5f, 1f, 5f));
            var use = laptop.AddComponent<UseLaptop>();
            use.LaptopCamera = Obj("LaptopCamera", laptop.transform).transform;
            var screen = Obj("LaptopScreen", laptop.transform);
            use.MainCanvas = screen.AddComponent<Canvas>();
            screen.AddComponent<CanvasGroup>();
            var lm = screen.AddComponent<LaptopManager>();
            lm.MyLaptopObject = laptop;
            lm.MainWindow = Obj("MainWindow", screen.transform);
            EcoButton("Exit", lm.MainWindow.transform, lm.OnExit);

            var bank = TabWindow("Bank", screen.transform);
            var ore = Tab<OreSaleGUI>(bank, "OreSale");
            EcoButton("Sell", ore.transform, ore.Submit);
            var loan = Tab<BankLoanGUI>(bank, "Loan");
            loan.SubmitButton.GetComponent<Button>().onClick.AddListener(loan.TakeLoan);
            loan.PayOutLoan.GetComponent<Button>().onClick.AddListener(loan.PayLoan);
            var parcels = Tab<BankParcelGUI>(bank, "Parcels");
            parcels.BuyButton.GetComponent<Button>().onClick.AddListener(parcels.Buy);
            parcels.RentButton.GetComponent<Button>().onClick.AddListener(parcels.Rent);
            parcels.BuyNewSlot.onClick.AddListener(parcels.IncreaseTransport);
            var slot = parcels.MyTransportBuyTab = Obj("SlotPrompt", parcels.transform.parent).AddComponent<PromptUnlockMachinePlace>(); // beside the tab it hides
            EcoFill(slot, null);
            slot.ObjectToDisable = parcels.gameObject;
            slot.NoMoney.transform.SetParent(slot.transform.parent, false);
            slot.NoMoney.DisableObject = slot.gameObject;
            slot.gameObject.SetActive(false);
            EcoButton("Unlock", slot.transform, slot.BuyMe);
            EcoButton("Cancel", slot.transform, slot.Cancel);
            var stock = Tab<BankStockGUI>(bank, "Stock");
            Obj("Value", stock.CurrentValueLine.transform).AddComponent<Text>();
            stock.MinValue = ChartLine("MinLine", stock.transform);
            stock.MaxValue = ChartLine("MaxLine", stock.transform);
            stock.VerticalLineStart = ChartLine("VerticalLineStart", stock.transform).transform.parent.gameObject;
            stock.VerticalLineEnd = ChartLine("VerticalLineEnd", stock.transform).transform.parent.gameObject;
            LaptopTab(lm, bank, "BankButton", PromptUnlockLaptopTab.LaptopTabType.Bank, 0);

            var exchange = Window<ShopGUI>("Exchange", screen.transform);
            var sell = Page<LaptopGoldSell>(exchange, "GoldSell");
            sell.GoldSlider.maxValue = 0f;
            EcoButton("SellGold", sell.transform, sell.SellGold);
            var price = Page<LaptopGoldPrice>(exchange, "GoldPrice");
            price.sliderVal = 1f;
            LaptopTab(lm, exchange, "ExchangeButton", PromptUnlockLaptopTab.LaptopTabType.Bank, 0);

            var workers = Window<ShopGUI>("Workers", screen.transform);
            Page<LaptopWorkersHire>(workers, "Hire");
            var manage = Page<LaptopWorkersManage>(workers, "Manage");
            manage.Laptop = lm;
            manage.WorkersContent = manage.WorkersContent.gameObject.AddComponent<RectTransform>();
            manage.WorkerPrefab.SetActive(false);
            foreach (var n in new[] { "Name", "Claim", "UsedObject" }) Obj(n, manage.WorkerPrefab.transform).AddComponent<Text>();
            foreach (var n in new[] { "Edit", "Remove" }) EcoButton(n, manage.WorkerPrefab.transform);
            LaptopTab(lm, workers, "WorkersButton", PromptUnlockLaptopTab.LaptopTabType.Workers, 3000);
            while (lm.LaptopWindows.Count < 18) lm.LaptopWindows.Add(Window<ShopGUI>("LaptopWindow" + lm.LaptopWindows.Count, screen.transform)); // windows this laptop lacks
            var workerWindow = Window<ShopGUI>("WorkerEdit", screen.transform); // window 18: LaptopWorkersManage.EditWorker opens it
            lm.LaptopWindows.Add(workerWindow);
            EcoButton("Back", workerWindow.transform.GetChild(0), workerWindow.Back);
            var edit = Page<LaptopWorkerManage>(workerWindow, "Worker");
            edit.LaptopWorkers = manage;
            edit.AreasContent = edit.AreasContent.gameObject.AddComponent<RectTransform>();
            edit.ObjectsContent = edit.ObjectsContent.gameObject.AddComponent<RectTransform>();
            edit.AreaNamePrefab.SetActive(false);
            edit.AreaNamePrefab.AddComponent<Image>(); edit.AreaNamePrefab.AddComponent<Button>();
            Obj("Name", edit.AreaNamePrefab.transform).AddComponent<Text>();
            edit.ObjectsCandidate = LaptopGlobalManager.Instance.Machines.ConvertAll(m => m.PartPrefab.GetComponent<SellableObject>()); // machines a worker runs

            var forge = Page<LaptopForge>(exchange, "Forge");
            EcoButton("MakeGoldBars", forge.transform, forge.MakeGoldBars);
            forge.GoldBarSlider.wholeNumbers = true; forge.GoldBarSlider.maxValue = 100f; forge.GoldBarSlider.minValue = 1f;

            var shop = Page<LaptopShop>(exchange, "Shop");
            shop.SpawningPoint = Obj("MachineSpawn").transform;
            shop.SpawningPoint.position = new Vector3(12f, 2f, 612f);
            shop.MenuItemPrefab = ListRow(shop.ItemsContent);
            EcoButton("BuyItem", shop.transform, shop.BuyItem);
            shop.QuantitySlider.wholeNumbers = true; shop.QuantitySlider.maxValue = 10f; shop.QuantitySlider.minValue = 1f;
            for (int c = 1; c <= 3; c++) { int cat = c; EcoButton(((ItemDescriptor.EItemCategory)c) + "Category", shop.transform, () => shop.CategoryTabClick(cat)); }
            lm.ItemsList = new[] {
                Item("UI_MACHINE_EXCAVATOR", ItemDescriptor.EItemCategory.MACHINE, 8000, true),
                Item("Bucket", ItemDescriptor.EItemCategory.TOOLS, 50, false) };
            var sellPage = Page<LaptopSell>(exchange, "Sell");
            sellPage.SellItemPrefab = ListRow(sellPage.SellContent);
            EcoButton("SellItem", sellPage.transform, sellPage.SellItem);

            var transport = Page<LaptopTransport>(exchange, "Transport"); // machines between the claims' depots: left list, right list
            var transportRow = Engine.CreatePrefab("TransportRow");
            transportRow.AddComponent<Image>(); transportRow.AddComponent<Button>();
            Obj("Text", transportRow.transform).AddComponent<Text>();
            foreach (var (list, side) in new[] { (transport.Left, "Left"), (transport.Right, "Right") })
            {
                var column = Obj(side, transport.transform);
                list.MyObjects = Obj("Objects", column.transform).AddComponent<RectTransform>();
                list.MyName = Obj("Name", column.transform).AddComponent<Text>();
                list.TransportCost = Obj("Cost", column.transform).AddComponent<Text>();
                list.Next = EcoButton("Next", column.transform); list.Prev = EcoButton("Prev", column.transform);
                list.ItemPrefab = transportRow;
            }
            EcoButton("ToRight", transport.transform, transport.TransportToRight);
            EcoButton("ToLeft", transport.transform, transport.TransportToLeft);

            var parts = Page<LaptopRepairParts>(exchange, "Parts");
            parts.MyItemPrefab = Engine.CreatePrefab("PartItem");
            EcoButton("PartButton", parts.MyItemPrefab.transform);
            var sellParts = Page<LaptopSellParts>(exchange, "SellParts");
            sellParts.WindowType = LaptopSellParts.BuyableWindowType.Tool;
            sellParts.MyItemPrefab = parts.MyItemPrefab;
            var blueprints = Page<LaptopRepairParts>(exchange, "Blueprints");
            blueprints.WindowType = LaptopRepairParts.BuyableWindowType.Blueprint;
            blueprints.MyItemPrefab = parts.MyItemPrefab;
            var delivery = Page<LaptopDelivery>(exchange, "Delivery");
            var order = delivery.TransactionPrefab = Engine.CreatePrefab("Order");
            foreach (var n in new[] { "NumText", "NameText", "CountText", "PriceText", "ProgressText", "PlaceText" }) Obj(n, order.transform).AddComponent<Text>();
            foreach (var n in new[] { "Accept", "Discard", "NextPlace", "PrevPlace" }) EcoButton(n, order.transform);

            var townCanvas = Obj("TownCanvas").transform;
            var smith = TabWindow("Smith", townCanvas);
            Usable("Blacksmith", new Vector3(-5f, 1f, -5f)).AddComponent<ShopUseAction>().GameObjectReference = smith.gameObject;
            var craft = Tab<BlacksmithCraftGUI>(smith, "Craft");
            craft.SubmitButton.GetComponent<Button>().onClick.AddListener(craft.Submit);
            var bar = craft.GoldBarPrefab = Engine.CreatePrefab("GoldBar");
            bar.layer = LayerMask.NameToLayer("Pickable");
            bar.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")); bar.AddComponent<Rigidbody>(); bar.AddComponent<BoxCollider>(); // GoldBar stamps its weight on the material
            bar.AddComponent<GoldBar>();
            Tab<BlacksmithInfoGUI>(smith, "Info");
            EcoButton("Back", smith.transform.GetChild(0), smith.Back);

            var register = Window<CashRegisterGUI>("CashRegister", townCanvas);
            EcoFill(register, register.transform.GetChild(0));
            register.BuyButton.onClick.AddListener(register.Submit);
            register.ContentTransform = register.ContentTransform.gameObject.AddComponent<RectTransform>();
            register.CollisionCheck.transform.position = new Vector3(0f, 1f, 620f);
            register.CollisionCheck.size = new Vector3(4f, 2f, 2f);
            var regItem = register.ItemPrefab = Engine.CreatePrefab("CartItem");
            EcoFill(regItem.AddComponent<CashRegisterItem>(), null);
            Usable("Register", new Vector3(0f, 1f, 10f)).AddComponent<ShopUseAction>().GameObjectReference = register.gameObject;
            var buy = Window<BuyItemGUI>("BuyItem", townCanvas);
            var preBuy = Window<PreBuyItemGUI>("PreBuy", townCanvas);
            EcoFill(buy, buy.transform.GetChild(0));
            EcoFill(preBuy, preBuy.transform.GetChild(0));
            buy.Cash = register; buy.PreBuyGUI = preBuy; preBuy.BuyItem = buy;
            buy.Plus.onClick.AddListener(buy.IncreaseCount);
            buy.Buy.onClick.AddListener(buy.Submit);
            var shovel = LaptopGlobalManager.Instance.Tools[0].PartPrefab.GetComponent<SellableObject>().MyDescriptor; // the shovel the laptop buys back
            var forSale = Engine.CreatePrefab("ShovelForSale").AddComponent<SellableObject>();
            forSale.MyDescriptor = shovel;
            forSale.MyBounds = new Bounds(Vector3.zero, Vector3.one * 0.5f);
            var shelf = Usable("ShelfShovel", new Vector3(5f, 1f, 15f));
            shelf.AddComponent<OutlineData>();
            var buyable = shelf.AddComponent<BuyableObject>();
            buyable.BuyItem = buy; buyable.PreBuyItem = preBuy; buyable.SellPrefab = forSale;

            var sellGui = Window<SellGUI>("SellCounter", townCanvas); // the sell zone: the counter buys what lies there, the laptop what entered it
            sellGui.ItemPrefab = Engine.CreatePrefab("SellRow");
            EcoFill(sellGui.ItemPrefab.AddComponent<CashRegisterItem>(), null);
            EcoFill(sellGui, sellGui.transform.GetChild(0));
            sellGui.ContentTransform = sellGui.ContentTransform.gameObject.AddComponent<RectTransform>();
            sellGui.SellButton.onClick.AddListener(sellGui.Submit);
            var sellZone = Obj("SellZone");
            sellZone.transform.position = new Vector3(-10f, 1f, 620f);
            var sellBox = sellZone.AddComponent<BoxCollider>();
            sellBox.size = new Vector3(4f, 2f, 2f); sellBox.isTrigger = true;
            sellZone.AddComponent<SellContainer>();
            sellGui.CollisionCheck.Add(sellBox);
            Usable("SellDesk", new Vector3(-10f, 1f, 12f)).AddComponent<ShopUseAction>().GameObjectReference = sellGui.gameObject;

            // the machine shop: showroom machines (card on looking, buy window with the season lock), a register delivering to the machine store
            var carRegister = Window<CashRegisterCarGUI>("MachineRegister", townCanvas);
            carRegister.ItemPrefab = Engine.CreatePrefab("MachineCartItem");
            EcoFill(carRegister.ItemPrefab.AddComponent<CashRegisterItem>(), null);
            EcoFill(carRegister, carRegister.transform.GetChild(0));
            carRegister.ContentTransform = carRegister.ContentTransform.gameObject.AddComponent<RectTransform>();
            carRegister.BuyButton.onClick.AddListener(carRegister.Submit);
            carRegister.MyDepot = machineStore;
            Usable("MachineDesk", new Vector3(20f, 1f, 30f)).AddComponent<ShopUseAction>().GameObjectReference = carRegister.gameObject;
            var buyCar = Window<BuyItemCarGUI>("BuyMachine", townCanvas);
            var preBuyCar = Window<PreBuyItemGUI>("PreBuyMachine", townCanvas);
            buyCar.NotDLC = Obj("NotDLC", buyCar.transform.GetChild(0)); // the buy controls, hidden by the season lock
            buyCar.Buy = EcoButton("Buy", buyCar.NotDLC.transform, buyCar.Submit);
            buyCar.Plus = EcoButton("Plus", buyCar.NotDLC.transform, buyCar.IncreaseCount);
            EcoFill(buyCar, buyCar.transform.GetChild(0));
            EcoFill(preBuyCar, preBuyCar.transform.GetChild(0));
            EcoButton("Back", buyCar.transform.GetChild(0), buyCar.Back);
            buyCar.CashCar = carRegister; buyCar.MyDepot = machineStore; buyCar.PreBuyGUI = preBuyCar; preBuyCar.BuyItem = buyCar;
            var pickupForSale = LaptopGlobalManager.Instance.Machines[0].PartPrefab.GetComponent<SellableObject>();
            var dredgeForSale = LaptopGlobalManager.Instance.Machines.Find(m => m.PartPrefab.name == "UI_MACHINE_DREDGE").PartPrefab.GetComponent<SellableObject>();
            dredgeForSale.AvailableSeason = 2;
            foreach (var (name, sellable, x) in new[] { ("ShowroomPickup", pickupForSale, 25f), ("ShowroomDredge", dredgeForSale, 35f) })
            {
                var show = Usable(name, new Vector3(x, 1f, 25f));
                show.AddComponent<OutlineData>();
                var showBuy = show.AddComponent<BuyableObject>();
                showBuy.BuyItem = buyCar; showBuy.PreBuyItem = preBuyCar; showBuy.SellPrefab = sellable;
            }

            var tank = Usable("StationTank", new Vector3(10f, 1f, -5f));
            var station = tank.AddComponent<FuelStationController>();
            station.IsInfinitySource = false; station.CurrentCapacity = 2000f;
            var fuel = Window<FuelStationStationaryGUI>("FuelOrder", townCanvas);
            EcoFill(fuel, fuel.transform.GetChild(0));
            fuel.MyFuelStation = station;
            tank.AddComponent<ShopUseAction>().GameObjectReference = fuel.gameObject;
            EcoButton("OrderFuel", fuel.transform.GetChild(0), fuel.Submit);
            EcoButton("Back", fuel.transform.GetChild(0), fuel.Back);

            // the pump's nozzle (its own fuel source) and a jerry can with a filler holder: the nozzle put in asks how much to buy
            var pumpGui = Window<FuelStationGUI>("FuelPump", townCanvas);
            EcoFill(pumpGui, pumpGui.transform.GetChild(0));
            EcoButton("FillUp", pumpGui.transform.GetChild(0), pumpGui.Submit);
            var pistol = FuelRope("FuleRope", "FuelNozzle", null, new Vector3(20f, 0f, 595f), 12f); // the hose reaches a machine in the lane by the pump
            pistol.ShowGUI = true; pistol.MyGUI = pumpGui;
            var can = PickableBox("JerryCan", new Vector3(22f, 0.5f, 595f), 0.4f);
            can.AddComponent<FuelPistolHoldable>().Type = Holder.HolderType.JerryCan; // poured into a machine's filler at its TankingSpeed
            var canTank = can.AddComponent<FuelStationController>();
            canTank.IsInfinitySource = false; canTank.MaxCapacity = 20f; canTank.CurrentCapacity = 0f;
            var filler = Obj("Filler", can.transform);
            filler.transform.localPosition = new Vector3(0f, 0.35f, 0f);
            var fillerHolder = (FuelPistolHolder)FuelHolderAt(filler, typeof(FuelPistolHolder));
            fillerHolder.FuelPistolTrigger = filler.GetComponent<BoxCollider>();
            fillerHolder.FuelPistolMeshOutline = filler.GetComponent<OutlineData>().OutlinedMesh.AddComponent<MeshRenderer>();
            fillerHolder.OutlineObject = filler.GetComponent<OutlineData>();
            fillerHolder.JerryCanCanFill = false; // the can does not go into its own filler
            var consumer = filler.AddComponent<FuelConsumer>();
            consumer.MyFuelHolder = fillerHolder; consumer.MyFuelStation = canTank;

            var bed = Usable("TownBed", new Vector3(-5f, 1f, 5f));
            var sleep = Window<SleepGUI>("Sleep", townCanvas);
            bed.AddComponent<ShopUseAction>().GameObjectReference = sleep.gameObject;
            EcoButton("SleepHour", sleep.transform.GetChild(0), sleep.Submit);
            EcoButton("SleepTillMorning", sleep.transform.GetChild(0), sleep.Morning);

            var hotel = Window<HotelGUI>("Hotel", townCanvas);
            EcoFill(hotel, hotel.transform.GetChild(0));
            Usable("HotelDesk", new Vector3(-10f, 1f, 0f)).AddComponent<ShopUseAction>().GameObjectReference = hotel.gameObject;
            EcoButton("NextSeason", hotel.Season2.transform, hotel.Submit);
            EcoButton("Leave", hotel.Season3.transform, hotel.SubmitSeason3);

            var area = Obj("TownArea"); // the town's area root: whoever walks in belongs to the Town scene
            area.layer = LayerMask.NameToLayer("Ignore Raycast");
            area.transform.position = new Vector3(0f, 0f, 600f);
            var box = area.AddComponent<BoxCollider>();
            box.size = new Vector3(200f, 1000f, 200f); box.isTrigger = true;
            area.AddComponent<AreaObjectParentManage>();
        }

        static GameObject PickableBox(string name, Vector3 at, float size)
        {
            var go = Obj(name);
            go.transform.position = at;
            go.layer = LayerMask.NameToLayer("Pickable");
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<BoxCollider>().size = Vector3.one * size;
            return go;
        }

        // A fuel holder (trigger, outline mesh) of type FuelPistol.
        static Holder FuelHolderAt(GameObject go, System.Type type)
        {
            go.layer = LayerMask.NameToLayer("Pickable");
            var box = go.AddComponent<BoxCollider>();
            box.size = Vector3.one * 0.25f; box.isTrigger = true;
            var holder = (Holder)go.AddComponent(type);
            holder.Type = Holder.HolderType.FuelPistol;
            go.AddComponent<OutlineData>().OutlinedMesh = Obj("Mesh", go.transform);
            go.GetComponent<OutlineData>().OutlinedMesh.AddComponent<MeshFilter>();
            return holder;
        }

        // A pump's or tank's hose (Fuel_Rope) and its nozzle (its own fuel source), hung on it: the hung nozzle (FixedObject, used to take it),
        // the holder it is hung back in, and the hose out with the nozzle (PhysicObject), shown while it is out. The hose's joint at its root
        // (MyConfigurableJ) lets the nozzle into holders up to `hose` m away.
        static FuelPistolHoldable FuelRope(string name, string nozzle, Transform parent, Vector3 at, float hose)
        {
            var rope = Obj(name, parent).AddComponent<Fuel_Rope>();
            rope.transform.position = at;
            rope.FixedObject = UsePart("FixedNozzle", rope.transform, rope.gameObject, "TakeFuelPistol").gameObject;
            rope.PistolHolder = FuelHolderAt(Obj("NozzleHolder", rope.transform), typeof(Holder));
            rope.PistolHolder.transform.localPosition = Vector3.up * 1.2f;
            rope.PhysicObject = Obj("Hose", rope.transform);
            var joint = rope.PhysicObject.AddComponent<ConfigurableJoint>();
            joint.linearLimit = new SoftJointLimit { limit = hose };
            var pistol = PickableBox(nozzle, rope.PistolHolder.transform.position, 0.2f).AddComponent<FuelPistolHoldable>();
            pistol.transform.SetParent(rope.PhysicObject.transform, true);
            pistol.Type = Holder.HolderType.FuelPistol; pistol.MyFuelRope = rope; pistol.MyConfigurableJ = joint; rope.Pistol = pistol;
            pistol.gameObject.AddComponent<FuelStationController>();
            rope.PhysicObject.SetActive(false); // the holder stays awake: one waking in play (Holder.Start) would clear the holders lit for the nozzle taken
            return pistol;
        }

        // The row prefab of a laptop list.
        static GameObject ListRow(Transform content)
        {
            var row = Engine.CreatePrefab("Row");
            row.AddComponent<RectTransform>();
            Obj("ItemlName", row.transform).AddComponent<Text>();
            var image = Obj("ItemImage", row.transform);
            image.AddComponent<Image>();
            image.AddComponent<Button>();
            return row;
        }

        static ItemDescriptor Item(string name, ItemDescriptor.EItemCategory category, int price, bool machine)
        {
            var prefab = Engine.CreatePrefab(name);
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<BoxCollider>();
            var item = new ItemDescriptor { ItemPrefab = prefab, ItemName = name, ItemDescription = name, price = price, ItemCategory = category };
            if (machine) return item; // the laptop shop adds a bought machine's SellableObject
            prefab.layer = LayerMask.NameToLayer("Pickable");
            var sellable = prefab.AddComponent<SellableObject>(); // sold back at the counter
            sellable.OrginalPrefabName = name; sellable.MyDescriptor = item;
            return item;
        }

        // A laptop page (LaptopWindow) in a window's body, opened by a button of the same name.
        static T Page<T>(ShopGUI window, string name) where T : LaptopWindow
        {
            var page = Obj(name, window.transform.GetChild(0)).AddComponent<T>();
            EcoFill(page, null);
            EcoButton(name + "Page", window.transform.GetChild(0), page.Show);
            return page;
        }

        static GameObject Usable(string name, Vector3 at)
        {
            var go = Obj(name);
            go.transform.position = at + new Vector3(0f, 0f, 600f); // the town area lies 600 m north of the start claim
            go.layer = LayerMask.NameToLayer("Usable");
            go.AddComponent<BoxCollider>().size = new Vector3(1f, 6f, 1f); // a tall placeholder: caught by a level look at any eye height
            return go;
        }

        // A tabbed window: TabGUI takes its parent's CanvasGroup (GetComponentInParent while inactive).
        static TabGUI TabWindow(string name, Transform parent)
        {
            var group = Obj(name + "Group", parent);
            group.AddComponent<CanvasGroup>();
            var go = Obj(name, group.transform);
            Obj("Body", go.transform);
            return go.AddComponent<TabGUI>();
        }

        static Text ChartLine(string name, Transform parent)
        {
            var line = Obj(name, parent);
            line.AddComponent<RectTransform>();
            return Obj("Value", line.transform).AddComponent<Text>();
        }

        static T Tab<T>(TabGUI gui, string name) where T : TabWindowGUI
        {
            var tab = Obj(name, gui.transform.GetChild(0)).AddComponent<T>();
            EcoFill(tab, null);
            gui.MyButtons.Add(new TabGUI.TabGUIButton { Btn = EcoButton(name + "Tab", gui.transform.GetChild(0)), TabWindow = tab });
            return tab;
        }

        static LaptopBuyableTab LaptopTab(LaptopManager lm, ShopGUI window, string name, PromptUnlockLaptopTab.LaptopTabType type, int price)
        {
            lm.LaptopWindows.Add(window);
            EcoButton("Back", window.transform.GetChild(0), window.Back);
            var tab = EcoButton(name, lm.MainWindow.transform).gameObject.AddComponent<LaptopBuyableTab>();
            tab.MyType = type;
            tab.MyShop = window;
            tab.Price = price;
            tab.BoldImage = tab.GetComponent<BoldTextButton>();
            EcoFill(tab, null);
            var prompt = tab.MyBuyPrompt = Obj(name + "Prompt", lm.MainWindow.transform.parent).AddComponent<PromptUnlockLaptopTab>();
            EcoFill(prompt, null);
            prompt.ObjectToDisable = lm.MainWindow;
            prompt.gameObject.SetActive(false);
            EcoButton("Unlock", prompt.transform, prompt.BuyMe);
            EcoButton("Cancel", prompt.transform, prompt.Cancel);
            tab.NoMoney.DisableObject = prompt.gameObject;
            tab.NoMoney.transform.SetParent(prompt.transform.parent, false); // shown while MainWindow is hidden
            return tab;
        }
    }
}
