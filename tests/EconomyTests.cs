using System.Linq;
using GoldDigger;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class EconomyTests
    {
        // The world as Host starts it (welcome window accepted, DigTube page left), the player walked to Town.
        static GameHost Town()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start("Build_Stream_Main");
            foreach (var c in new[] { "frames 120", "key Return", "frames 60", "click Back", "click Continue", "frames 30", "goto AreaStreamers/Town", "frames 120" })
                host.Run(c);
            return host;
        }

        static GameHost Laptop()
        {
            var host = Town();
            host.Run("goto Laptop");
            host.Run("action Action");
            host.Run("frames 40");
            return host;
        }

        static float Cash { get { return GameStateManager.Instance.Cash; } }

        [Fact]
        public void LaptopOpensUnlocksTheWorkersTabForItsPriceAndCloses()
        {
            var host = Laptop();
            Assert.Contains("active", host.Run("show LaptopScreen"));
            host.Run("click WorkersButton");
            Assert.Contains("= \"3000\"", host.Run("show WorkersButtonPrompt/Cost Text.text"));
            host.Run("click WorkersButtonPrompt/Unlock");
            host.Run("frames 40");
            Assert.Equal(7000f, Cash);
            Assert.True(GameStateManager.Instance.WorkersBuyed);
            Assert.Contains("Workers: active", host.Run("show Workers"));
            host.Run("click Workers/Body/Back");
            host.Run("frames 40");
            host.Run("click Exit");
            host.Run("frames 20");
            Assert.Contains("LaptopScreen: inactive", host.Run("show LaptopScreen"));
            Assert.Contains("interactable = False", host.Run("show LaptopScreen CanvasGroup.interactable"));
            Assert.Contains("Player: active", host.Run("show Player"));
        }

        [Fact]
        public void GoldSellsAtThePriceOfTheHour()
        {
            var host = Laptop();
            host.Run("click ExchangeButton");
            host.Run("frames 40");
            host.Run("click GoldSellPage");
            float oz = GameStateManager.Instance.Gold * GameStateManager.gram2oz, price = Finance.Instance.GetGoldPrice();
            host.Run("slide GoldSell/GoldSlider " + oz.ToString(System.Globalization.CultureInfo.InvariantCulture));
            host.Run("click SellGold");
            Assert.Equal(10000f + (int)(oz * price), Cash);
            Assert.True(GameStateManager.Instance.Gold < 0.01f);
            Assert.Contains(price.ToString("0.00"), host.Run("show GoldSell/GoldPrice Text.text"));
            host.Run("click GoldPricePage");
            host.Run("frames 2");
            Assert.Contains(Finance.Instance.GetGoldPrice(Mathf.FloorToInt(GameStateManager.Instance.GameTime)).ToString("00.0000"), host.Run("show GoldPrice/CurrentPrice Text.text"));
        }
        static void TakeLoan(GameHost host)
        {
            host.Run("click BankButton");
            host.Run("frames 40");
            host.Run("click LoanTab");
            host.Run("click SubmitButton");
        }

        [Fact]
        public void BankLoanIsPaidOffOnlyWithEnoughCash()
        {
            var host = Laptop();
            TakeLoan(host);
            Assert.Equal(11000f, Cash);
            Assert.Equal(1009, Finance.Instance.Credits[0].MoneyToPay); // 1000 $ at 10 % a year over one instalment
            foreach (var c in new[] { "click Bank/Body/Back", "frames 40", "click ExchangeButton", "frames 40", "click ShopPage", "click Shop/ItemsContent/Row(Clone)/ItemImage", "click BuyItem",
                "click Exchange/Body/Back", "frames 40", "click BankButton", "frames 40", "click ParcelsTab", "click NextButton", "click NextButton", "click Parcels/RentButton", "click LoanTab" })
                host.Run(c); // an excavator bought and ALLOTMENT III rented: 1000 $ left
            Assert.Equal(1000f, Cash);
            host.Run("click PayOutLoan");
            Assert.Contains("NoMoney: active", host.Run("show Loan/NoMoney"));
            Assert.Single(Finance.Instance.Credits);
            foreach (var c in new[] { "frames 400", "click Bank/Body/Back", "frames 40", "click ExchangeButton", "frames 40", "click SellPage", "click Sell/SellContent/Excavator", "click SellItem",
                "click Exchange/Body/Back", "frames 40", "click BankButton", "frames 40", "click LoanTab" })
                host.Run(c); // the excavator sold back
            host.Run("click PayOutLoan");
            Assert.Equal(7991f, Cash);
            Assert.Empty(Finance.Instance.Credits);
        }

        [Fact]
        public void SleepTillMorningStartsADayThatChargesTheInstalmentAndReports()
        {
            var host = Laptop();
            TakeLoan(host);
            host.Run("click Bank/Body/Back");
            host.Run("frames 40");
            host.Run("click Exit");
            host.Run("frames 20");
            host.Run("goto TownBed");
            host.Run("action Action");
            host.Run("frames 40");
            host.Run("click SleepTillMorning");
            host.Run("wait 5");
            Assert.Equal(2, GameStateManager.Instance.DayCount);
            Assert.InRange(GameStateManager.Instance.GameTime % 24f, 6f, 6.1f); // woke at six, five seconds ago
            Assert.Equal(11000f - 1009f, Cash);
            Assert.Empty(Finance.Instance.Credits);
            Assert.Single(GameStatistics.Instance.DayStats);
            Assert.Contains("Loan installment: 1009$", host.Run("show TogglablePanel/Body Text.text"));
        }

        [Fact]
        public void WorkerCandidateAppearsIsHiredAndPaidByTheHour()
        {
            var host = Laptop();
            host.Run("click WorkersButton");
            host.Run("click WorkersButtonPrompt/Unlock");
            host.Run("frames 40");
            host.Run("wait 8");
            Assert.NotEmpty(WorkersManager.Instance.WorkersCandidate);
            var worker = WorkersManager.Instance.WorkersCandidate[0];
            host.Run("click WorkersButton");
            host.Run("frames 40");
            host.Run("click HirePage");
            Assert.Contains(worker.Name, host.Run("show Hire/Name Text.text"));
            host.Run("click Hire/Hire");
            Assert.Contains(worker, WorkersManager.Instance.MyWorkers);
            host.Run("click Workers/Body/Back");
            host.Run("frames 40");
            float cash = Cash, time = GameStateManager.Instance.GameTime;
            host.Run("wait 10");
            Assert.Equal(cash - worker.Price / 24f * (GameStateManager.Instance.GameTime - time), Cash, 0);
            Assert.True(Cash < cash);
            host.Run("click WorkersButton");
            host.Run("frames 40");
            host.Run("click ManagePage");
            host.Run("click Manage/WorkersContent/WorkerPrefab(Clone)/Edit");
            host.Run("frames 40");
            host.Run("click WorkerPage");
            host.Run("click Worker/AreasContent/ALLOTMENT I");
            Assert.Contains("= \"ALLOTMENT I\"", host.Run("show Worker/WorkerCurrentClaim Text.text"));
            host.Run("click Worker/ObjectsContent/Tracked excavator"); // the claim's excavator
            Assert.Contains("= \"Koparka\"", host.Run("show Worker/WorkerCurrentObject Text.text"));
            host.Run("click WorkerEdit/Body/Back");
            host.Run("frames 40");
            GameStateManager.Instance.Cash = 0f; // unpaid, the worker leaves
            host.Run("frames 2");
            Assert.Empty(WorkersManager.Instance.MyWorkers);
        }

        [Fact]
        public void ClaimsAreBoughtOrRentedWhenCashAllows()
        {
            var host = Laptop();
            host.Run("click BankButton");
            host.Run("frames 40");
            host.Run("click ParcelsTab");
            host.Run("click NextButton"); // past the start claim
            Assert.Contains("\"5000\"", host.Run("show Parcels/PriceText Text.text"));
            host.Run("click Parcels/BuyButton");
            var lots = LaptopGlobalManager.Instance.LotList;
            Assert.True(lots[1].IsOwner && !lots[1].IsRented);
            Assert.Equal(5000f, Cash);
            host.Run("click NextButton");
            host.Run("click Parcels/BuyButton");
            Assert.Contains("NoMoney: active", host.Run("show Parcels/NoMoney"));
            Assert.False(lots[2].IsOwner);
            host.Run("click Parcels/RentButton");
            Assert.True(lots[2].IsOwner && lots[2].IsRented);
            Assert.Equal(3000f, Cash);
        }

        // The mouse resting on a button (the host has no hover command).
        static void Hover(string path)
        {
            var go = GameHost.FindPath(path);
            ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        }

        [Fact]
        public void SmithForgesGoldOreIntoABarForItsCost()
        {
            var host = Town();
            GameStateManager.Instance.Gold = 100f / GameStateManager.gram2oz; // 100 oz of ore
            host.Run("goto Blacksmith");
            host.Run("action Action");
            host.Run("frames 40");
            Hover("Craft/MoreButton");
            host.Run("hold LeftMouseButton");
            host.Run("frames 30");
            host.Run("release LeftMouseButton");
            var craft = Object.FindObjectOfType<BlacksmithCraftGUI>();
            float oz = craft.AmountOfGold;
            Assert.InRange(oz, 1f, 100f);
            host.Run("click Craft/SubmitButton");
            Assert.Equal(10000f - oz * 10f, Cash, 1);
            Assert.Equal(100f - oz, GameStateManager.Instance.Gold * GameStateManager.gram2oz, 1);
            var bar = Object.FindObjectOfType<GoldBar>();
            Assert.Equal(oz * 0.91f, bar.GoldVolume, 2);
        }

        [Fact]
        public void LaptopForgeNeedsTwentyGramsOfOrePerBar()
        {
            var host = Laptop();
            host.Run("click ExchangeButton");
            host.Run("frames 40");
            host.Run("click ForgePage");
            host.Run("type Forge/GoldBarInput 2");
            host.Run("click MakeGoldBars");
            Assert.Equal(1f, GameStateManager.Instance.Gold);
            GameStateManager.Instance.Gold = 50f;
            host.Run("type Forge/GoldBarInput 2");
            host.Run("click MakeGoldBars");
            Assert.Equal(10f, GameStateManager.Instance.Gold);
        }

        [Fact]
        public void LaptopShopSpawnsTheBoughtMachineAndLaptopSellTakesItBack()
        {
            var host = Laptop();
            host.Run("click ExchangeButton");
            host.Run("frames 40");
            host.Run("click ShopPage");
            host.Run("click Shop/ItemsContent/Row(Clone)/ItemImage");
            host.Run("click BuyItem");
            Assert.Equal(2000f, Cash);
            var machine = GameObject.Find("UI_MACHINE_EXCAVATOR(Clone)");
            Assert.Equal(new Vector3(12f, 2f, 612f), machine.transform.position);
            Assert.NotNull(machine.GetComponent<SellableObject>());
            host.Run("click BuyItem");
            Assert.Equal(2000f, Cash); // no place left at the spawning point
            host.Run("click SellPage");
            host.Run("click Sell/SellContent/Excavator");
            host.Run("click SellItem");
            host.Run("frames 2");
            Assert.Equal(10000f, Cash);
            Assert.True(machine == null);
            host.Run("click SellItem");
            Assert.Equal(10000f, Cash); // the list no longer holds the sold machine
            host.Run("click ShopPage");
            host.Run("click TOOLSCategory");
            host.Run("click Shop/ItemsContent/Row(Clone)/ItemImage");
            host.Run("type Shop/QuantityField 3");
            host.Run("click BuyItem");
            Assert.Equal(9850f, Cash);
            Assert.Single(Object.FindObjectsOfType<Rigidbody>(), r => r.name == "Bucket(Clone)"); // the others follow every 0.5 s of game time
        }

        [Fact]
        public void HotelStartsTheNextSeasonInTownKeepingTheStatistics()
        {
            var host = Town();
            GameStatistics.Instance.EarnMoney = 500f;
            var oldWorld = GameStateManager.Instance;
            host.Run("goto HotelDesk");
            host.Run("action Action");
            host.Run("frames 40");
            Assert.Contains("Season2: active", host.Run("show Season2"));
            host.Run("click NextSeason");
            host.Run("wait 3");
            Assert.True(oldWorld == null);
            Assert.Equal(2, GameStateManager.Instance.Season);
            Assert.Equal(500f, GameStatistics.Instance.EarnMoney);
            Assert.Contains(Enumerable.Range(0, SceneManager.sceneCount), i => SceneManager.GetSceneAt(i).name == "Town");
            foreach (var c in new[] { "frames 60", "goto Laptop", "action Action", "frames 40", "click BankButton", "frames 40", "click ParcelsTab", "click BuyNewSlot", "click SlotPrompt/Unlock" })
                host.Run(c); // the second season sells machine places on the start claim
            Assert.Equal(2, LaptopGlobalManager.Instance.LotList[0].TransportPlace);
            Assert.Equal(8000f, Cash);
        }

        [Fact]
        public void OrderedPartIsDeliveredToTheDepotOrRefunded()
        {
            var host = Laptop();
            host.Run("click ExchangeButton");
            host.Run("frames 40");
            host.Run("click PartsPage");
            host.Run("click PartItem(Clone)/PartButton");
            host.Run("click Parts/BuyButton");
            host.Run("click Parts/BuyButton");
            Assert.Equal(9600f, Cash);
            var orders = LaptopGlobalManager.Instance.LaptopTransactionsHistory;
            Assert.Equal(2, orders.Count);
            host.Run("click DeliveryPage");
            Assert.Contains("DEPOT_TOWN", host.Run("show Order(Clone)/PlaceText Text.text"));
            host.Run("click Order(Clone)/Discard");
            Assert.Equal(9800f, Cash);
            host.Run("click Order(Clone)/Accept");
            Assert.Equal(LaptopTransactionHistory.RealizationStage.Discarded, orders[0].MyRealizationStage);
            Assert.Equal(LaptopTransactionHistory.RealizationStage.Finish, orders[1].MyRealizationStage);
            host.Run("click Exchange/Body/Back");
            host.Run("frames 60");
            var filter = GameObject.Find("AirFilter(Clone)");
            Assert.Equal(new Vector3(20f, 0f, 600f), Vector3.Scale(filter.transform.position, new Vector3(1f, 0f, 1f))); // at the depot's spawn point, dropped to the ground
            Assert.InRange(filter.transform.position.y, 0f, 1f);
        }

        [Fact]
        public void BlueprintBoughtOnTheLaptopIsPaidAndKept()
        {
            var host = Laptop();
            host.Run("click ExchangeButton");
            host.Run("frames 40");
            host.Run("click BlueprintsPage");
            host.Run("click Blueprints/ContentTransform/PartItem(Clone)/PartButton");
            host.Run("click Blueprints/BuyButton");
            Assert.Equal(9700f, Cash);
            Assert.Contains(Player.Instance.Blueprints, b => b.name == "BlueprintPumpRepair");
            Assert.Empty(LaptopGlobalManager.Instance.LaptopTransactionsHistory);
        }

        [Fact]
        public void TownShopCartIsPaidAtTheCashRegister()
        {
            var host = Town();
            host.Run("goto ShelfShovel");
            Assert.Contains("= \"40\"", host.Run("show PreBuy/Body/ItemPrice Text.text")); // the card shows on looking at the shelf
            host.Run("action Action");
            host.Run("frames 40");
            host.Run("click BuyItem/Body/Plus");
            host.Run("click BuyItem/Body/Plus");
            host.Run("click BuyItem/Body/Buy");
            host.Run("frames 40");
            Assert.Equal(2, GameHost.FindPath("CashRegister").GetComponent<CashRegisterGUI>().GetItemsCountInCart());
            host.Run("goto Register");
            host.Run("action Action");
            host.Run("frames 40");
            host.Run("click BuyButton");
            host.Run("wait 2");
            Assert.Equal(9920f, Cash);
            Assert.Equal(2, Object.FindObjectsOfType<Rigidbody>().Count(r => r.name == "UI_SHOP_SHOVEL(Clone)"));
        }

        [Fact]
        public void FuelOrderedForTheTankArrivesNextDay()
        {
            var host = Town();
            var station = GameHost.FindPath("StationTank").GetComponent<FuelStationController>();
            host.Run("goto StationTank");
            host.Run("action Action");
            host.Run("frames 40");
            Hover("FuelOrder/Body/More");
            host.Run("hold LeftMouseButton");
            host.Run("frames 30");
            host.Run("release LeftMouseButton");
            var gui = GameHost.FindPath("FuelOrder").GetComponent<FuelStationStationaryGUI>();
            float liters = gui.FuelCircle.fillAmount * 8000f, cost = Mathf.RoundToInt(liters * GameStateManager.Instance.FuelPrice);
            Assert.True(liters > 1000f);
            host.Run("click OrderFuel");
            Assert.Equal(10000f - cost, Cash);
            Assert.Equal(2000f, station.CurrentCapacity);
            host.Run("click FuelOrder/Body/Back");
            host.Run("frames 40");
            host.Run("goto TownBed");
            host.Run("action Action");
            host.Run("frames 40");
            host.Run("click SleepTillMorning");
            host.Run("frames 5");
            Assert.Equal(2000f + liters, station.CurrentCapacity, 0);
        }

        // A shovel of the town shop carried from the register's spawn place into the sell zone.
        static void ShovelIntoSellZone(GameHost host)
        {
            foreach (var c in new[] { "goto UI_SHOP_SHOVEL(Clone)", "frames 40", "look UI_SHOP_SHOVEL(Clone)", "action Action", "frames 30", "look SellZone", "frames 30",
                "axis Vertical 1", "frames 140", "axis Vertical 0", "frames 30", "action Action", "frames 60" })
                host.Run(c);
        }

        [Fact]
        public void ToolsInTheSellZoneAreSoldOnTheLaptopAndAtTheCounter()
        {
            var host = Town();
            foreach (var c in new[] { "goto ShelfShovel", "action Action", "frames 40", "click BuyItem/Body/Plus", "click BuyItem/Body/Plus", "click BuyItem/Body/Buy", "frames 40",
                "goto Register", "action Action", "frames 40", "click BuyButton", "wait 2", "key Return", "frames 30" })
                host.Run(c); // two shovels of 40 $ bought in the town shop, bought back at half
            Assert.Equal(9920f, Cash);
            ShovelIntoSellZone(host);
            foreach (var c in new[] { "goto Laptop", "action Action", "frames 40", "click ExchangeButton", "frames 40", "click SellPartsPage" }) host.Run(c);
            host.Run("click SellParts/ContentTransform/PartItem(Clone)/PartButton");
            host.Run("click SellParts/BuyButton");
            host.Run("frames 2");
            Assert.Equal(9940f, Cash);
            Assert.Single(Object.FindObjectsOfType<SellableObject>(), s => s.name == "UI_SHOP_SHOVEL(Clone)");
            foreach (var c in new[] { "click Exchange/Body/Back", "frames 40", "click Exit", "frames 20" }) host.Run(c);
            ShovelIntoSellZone(host);
            host.Run("goto SellDesk");
            host.Run("action Action");
            host.Run("frames 40");
            Assert.Contains("= \"20\"", host.Run("show SellCounter/Body/TotalCost Text.text"));
            host.Run("click SellCounter/Body/SellButton");
            host.Run("frames 2");
            Assert.Equal(9960f, Cash);
            Assert.DoesNotContain(Object.FindObjectsOfType<SellableObject>(), s => s.name == "UI_SHOP_SHOVEL(Clone)");
        }
    
        [Fact]
        public void PumpNozzlePutInAJerryCanFillsItForCash()
        {
            var host = Town();
            host.Run("goto FuelNozzle");
            host.Run("frames 60");
            host.Run("look FuelNozzle"); // again, standing on the ground
            host.Run("action Action");
            host.Run("frames 20");
            host.Run("goto JerryCan/Filler");
            host.Run("frames 60");
            host.Run("look JerryCan/Filler");
            host.Run("action Action");
            host.Run("frames 40");
            Assert.Contains("FuelPump: active", host.Run("show FuelPump"));
            Hover("FuelPump/Body/More");
            host.Run("hold LeftMouseButton");
            host.Run("frames 30");
            host.Run("release LeftMouseButton");
            var gui = GameHost.FindPath("FuelPump").GetComponent<FuelStationGUI>();
            float liters = gui.FuelCircle.fillAmount * 20f, cost = Mathf.RoundToInt(liters * GameStateManager.Instance.FuelPrice);
            Assert.True(liters > 2f);
            host.Run("click FillUp");
            host.Run("frames 40");
            Assert.Equal(liters, GameHost.FindPath("JerryCan").GetComponent<FuelStationController>().CurrentCapacity, 3);
            Assert.Equal(10000f - cost, Cash);
            Assert.Contains("= FuelNozzle", host.Run("show Player GravityGun.PickedObject"));
            foreach (var c in new[] { "look FuleRope/NozzleHolder", "frames 5", "action Action", "frames 30" }) host.Run(c);
            Assert.Contains("FixedNozzle: active", host.Run("show FuleRope/FixedNozzle"));   // hung back on its pump
        }

        // A pickup bought in the machine shop: card on looking, buy window, register; delivered to the machine store's depot.
        static GameObject BuyPickup(GameHost host)
        {
            host.Run("goto ShowroomPickup");
            Assert.Contains("= \"5000\"", host.Run("show PreBuyMachine/Body/ItemPrice Text.text"));
            host.Run("action Action");
            host.Run("frames 40");
            host.Run("click BuyMachine/Body/NotDLC/Plus");
            host.Run("click BuyMachine/Body/NotDLC/Buy");
            host.Run("frames 40");
            host.Run("goto MachineDesk");
            host.Run("action Action");
            host.Run("frames 40");
            host.Run("click MachineRegister/Body/BuyButton");
            host.Run("wait 1");
            return GameObject.Find("ShopPickup(Clone)");
        }

        [Fact]
        public void MachineShopDeliversToTheStoreDepotAndLocksNextSeasonMachines()
        {
            var host = Town();
            var bought = BuyPickup(host);
            Assert.Equal(5000f, Cash);
            Assert.Equal("Town Gameplay", bought.transform.parent.name);
            Assert.Equal(new Vector3(30f, 0f, 640f), Vector3.Scale(bought.transform.position, new Vector3(1f, 0f, 1f))); // at the store's spawn point, on its wheels
            Assert.InRange(bought.transform.position.y, 0f, 1f);
            Assert.Contains(bought.GetComponent<SellableObject>(), LaptopGlobalManager.Instance.TransportClaim.Find(c => c.Name == "TRANSPORT_GUI_MACHINE_STORE_NAME").ObjectsInClaim);
            host.Run("goto ShowroomDredge");
            host.Run("frames 40");
            host.Run("action Action");
            host.Run("frames 40");
            Assert.Contains("SeasonProblem: active", host.Run("show BuyMachine/Body/SeasonProblem"));
            Assert.Contains("NotDLC: inactive", host.Run("show BuyMachine/Body/NotDLC"));
        }

        [Fact]
        public void LaptopTransportsTheClaimsExcavatorToAnotherOwnedClaim()
        {
            var host = Laptop();
            foreach (var c in new[] { "click BankButton", "frames 40", "click ParcelsTab", "click NextButton", "click Parcels/BuyButton", "click Bank/Body/Back", "frames 40" })
                host.Run(c); // ALLOTMENT II bought
            host.Run("click ExchangeButton");
            host.Run("frames 40");
            host.Run("click TransportPage");
            Assert.Contains("= \"ALLOTMENT I\"", host.Run("show Transport/Left/Name Text.text"));
            host.Run("click Transport/Right/Next");
            Assert.Contains("= \"ALLOTMENT II\"", host.Run("show Transport/Right/Name Text.text"));
            host.Run("click Transport/Left/Objects/Koparka");
            host.Run("frames 2");
            Assert.Contains("1000.00$", host.Run("show Transport/Left/Cost Text.text"));
            host.Run("click ToRight");
            Assert.Equal(4000f, Cash);
            Assert.Equal("ALLOTMENT II Gameplay", GameHost.FindPath("Koparka").transform.parent.name);
            Assert.Contains("TransportRow(Clone)", host.Run("tree Transport/Right/Objects"));
        }

        [Fact]
        public void GoldWashedOnARentedClaimPaysItsRentAtTheEndOfTheDay()
        {
            var host = new GameHost(TestData.NewFolder());
            host.Start("Build_Stream_Main");
            foreach (var c in new[] { "frames 120", "key Return", "frames 60", "click Back", "click Continue", "frames 30" }) host.Run(c);
            var claim = Object.FindObjectOfType<GoldTerrainDigger>(); // the start claim, rented from the bank
            host.Run("action Item2"); host.Run("goto GeologicalLayer"); host.Run("hold ToolAction1"); host.Run("frames 70"); host.Run("release ToolAction1"); host.Run("frames 60");
            host.Run("goto Bucket/ShovelHolder"); host.Run("action Action"); host.Run("frames 90"); host.Run("action Item2");
            host.Run("goto MobileGenerator/OnOffSwitch"); host.Run("action Action");
            host.Run("goto WaterPump/PumpSwitch"); host.Run("hold Action"); host.Run("release Action");
            host.Run("goto Bucket"); host.Run("action Action"); host.Run("goto WaveTable/BucketHolder"); host.Run("action Action"); host.Run("frames 150");
            host.Run("goto WaterPump"); host.Run("goto WaveTable/WaveTableSwitch"); host.Run("hold Action"); host.Run("release Action"); host.Run("wait 5");
            host.Run("hold Action"); host.Run("release Action"); // switched off
            host.Run("wait 10"); // the table's last gold settles
            float collected = Finance.Instance.CollectedGold[claim], gold = GameStateManager.Instance.Gold;
            Assert.True(collected > 0f);
            foreach (var c in new[] { "goto Town", "frames 120", "goto TownBed", "action Action", "frames 40", "click SleepTillMorning", "wait 5" }) host.Run(c);
            Assert.Equal(gold - collected * 0.05f, GameStateManager.Instance.Gold, 4);
            Assert.Empty(Finance.Instance.CollectedGold);
            Assert.Contains("Rent paid in gold", host.Run("show TogglablePanel/Body Text.text"));
        }

        [Fact]
        public void MachineRegisterRefusesACartBeyondTheCash()
        {
            var host = Laptop();
            foreach (var c in new[] { "click ExchangeButton", "frames 40", "click ShopPage", "click Shop/ItemsContent/Row(Clone)/ItemImage", "click BuyItem", "click Exchange/Body/Back", "frames 40", "click Exit", "frames 20" })
                host.Run(c); // an excavator bought first: 2000 $ left
            Assert.Null(BuyPickup(host));
            Assert.Contains("NoMoney: active", host.Run("show MachineRegister/Body/NoMoney"));
            Assert.Equal(2000f, Cash);
        }
    }
}
