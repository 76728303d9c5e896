/*
 * Builds a random gold price series, tracks loan repayments and the gold dug on rented lots, and
 * settles both once per in-game day. GoldPrices makes its price list by drawing normally
 * distributed steps, partly shuffling them and adding them up from a start price. Finance reads
 * that list by game hour. Update watches GameStateManager.DayCount and starts a short delayed
 * coroutine when the day changes. ShowDayPanel first previews the credit and rent charges in a
 * stats panel, then applies them through GetCreditPart and EvaluateRent and records the day's gold
 * and cash.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using GoldDigger;

[CreateAssetMenu]
public class GoldPrices : ScriptableObject {

    [HideInInspector]
    [SerializeField]
    public List<float> Prices = new List<float>();
    /// <summary>
    /// Price at index 0 before any steps are added; every later price is this plus the running sum
    /// of the scaled steps.
    /// </summary>
    public float StartGoldPrice = 1200f;
    /// <summary>
    /// Scale applied to each random step when the steps are summed into prices.
    /// </summary>
    public float maxDiff = 1f;
    public int sampleCount = 8000;
    /// <summary>
    /// Number of block moves GenerateValues makes after sorting the samples.
    /// </summary>
    public int shuffleCount = 10000;
    public int minShuffleSize;
    /// <summary>
    /// Block sizes come from Unity's integer Random.Range, so the largest block is one less than
    /// this value.
    /// </summary>
    public int maxShuffleSize = 100;

    /// <summary>
    /// The order matters: GenerateValues returns steps, and CalcGoldPrice then overwrites them in
    /// place with prices.
    /// </summary>
    public void GenerateRandomNumbersSet() {
        Prices = new List<float>(Finance.GenerateValues(sampleCount, shuffleCount, minShuffleSize, maxShuffleSize, 1));
        CalcGoldPrice();
    }

    /// <summary>
    /// Replaces each step with a cumulative price: with StartGoldPrice 1200, maxDiff 1 and steps
    /// [0.5, -1.2], the list becomes [1200.5, 1199.3]. Run this only once per generated set,
    /// because a second run would treat the prices as steps.
    /// </summary>
    public void CalcGoldPrice() {
        float summ = 0f;
        for (int i = 0; i < Prices.Count; i++) {
            summ += maxDiff * Prices[i];
            Prices[i] = StartGoldPrice + summ;
        }
    }
}

public class Finance : Singleton<Finance>, SaveSystem.ISerializableComponent {

    [System.Serializable]
    public class Credit {
        public int MoneyToPay;
        public int DayToPay;

        public Credit(int money, int day) {
            MoneyToPay = money;
            DayToPay = day;
        }
    }

    public GoldPrices GoldPrices;

    public List<Credit> Credits = new List<Credit>();
    /// <summary>
    /// Grams dug per terrain since the last daily settlement. AddGold fills it, and EvaluateRent
    /// charges and clears it.
    /// </summary>
    public Dictionary<GoldTerrainDigger, float> CollectedGold = new Dictionary<GoldTerrainDigger, float>();
    /// <summary>
    /// Day number of the last settlement. The value 0 means the first day has not been recorded
    /// yet.
    /// </summary>
    float lastCreidtCheckDay;
    Coroutine DayPanelCorutine;

    public void Update() {
        // A null coroutine handle means no panel is pending. ShowDayPanel clears the handle and
        // stores the current DayCount, so several skipped days collapse into one settlement.
        if(DayPanelCorutine == null && Singleton<GameStateManager>.Instance.DayCount > lastCreidtCheckDay)
        {
            if(lastCreidtCheckDay > 0)
            {
                DayPanelCorutine = StartCoroutine(ShowDayPanelCorutine());
            }
            else
            {
                // On the first pass only the current day is recorded, so no panel or charges run
                // for it.
                lastCreidtCheckDay = Singleton<GameStateManager>.Instance.DayCount;
            }
            //else skip first iteration
        }
    }

    public float GetGoldPrice() {
        return GetGoldPrice(Singleton<GameStateManager>.Instance.GameTime);
    }

    public float GetGoldPrice(float hourInGame) {
        if (GoldPrices.Prices.Count < 1) {
            GoldPrices.GenerateRandomNumbersSet();
        }
        int h = Mathf.FloorToInt(hourInGame);
        // The index wraps over Count - 1 entries, so the last price is never read: with 8000
        // prices, hour 8000 maps to index 1. A negative hour gives a negative remainder and
        // returns 0.
        h = h % (GoldPrices.Prices.Count - 1);
        return h >= 0 ? GoldPrices.Prices[h] : 0;
    }

    /// <summary>
    /// Marsaglia polar method. It keeps drawing points in the square [-1,1]² until one lands inside
    /// the unit circle, then scales u to give one standard normal sample.
    /// </summary>
    public static float randNorm() {
        float u, v, s;
        do {
            u = 2.0f * Random.Range(0f, 1f) - 1.0f;
            v = 2.0f * Random.Range(0f, 1f) - 1.0f;
            s = u * u + v * v;
        } while (s >= 1.0f);
        float fac = Mathf.Sqrt(-2.0f * Mathf.Log(s) / s);
        return u * fac;
    }

    /// <summary>
    /// Returns sampleCount normal samples scaled by multiply. They are sorted ascending and then
    /// blocks are cut out and reinserted at random positions, so the values stay the same but runs
    /// of same-sign, monotone steps remain and give the summed prices trends.
    /// </summary>
    public static List<float> GenerateValues(int sampleCount, int shuffleCount, int minShuffleSize, int maxShuffleSize, float multiply) {
        List<float> Reversions = new List<float>();
        for (int i = 0; i < sampleCount; i++) {
            Reversions.Add(randNorm() * multiply);
        }
        // Sorting puts all negative steps before all positive ones, and the block moves below only
        // partly mix them.
        Reversions = new List<float>(Reversions.OrderBy(score => score));
        //DO TimeShuffling
        for (int i = 0; i < shuffleCount; i++) {
            int shuffleSize = Random.Range(minShuffleSize, maxShuffleSize);
            // The start index is drawn so that the block fits before the last element.
            int getIndex = Random.Range(0, Reversions.Count - 1 - shuffleSize);
            if (getIndex + shuffleSize < Reversions.Count - 1) {
                List<float> takeRange = new List<float>(Reversions.GetRange(getIndex, shuffleSize));
                Reversions.RemoveRange(getIndex, shuffleSize);
                // The insert position is chosen after removal, so it ranges over the shortened
                // list, including its end.
                int insertIndex = Random.Range(0, Reversions.Count);
                Reversions.InsertRange(insertIndex, takeRange);
            }
        }
        return Reversions;
    }

    /// <summary>
    /// Writes one value per line to a fixed file path, overwriting any existing file.
    /// </summary>
    public static void SaveToSpreadSheet(List<float> MyList) {
        string MyPath = "e:\\MyTest.txt";
        Debug.Log(MyPath);
        using (System.IO.StreamWriter file = System.IO.File.CreateText(MyPath)) {
            for (int i = 0; i < MyList.Count; i++) {
                file.WriteLine(MyList[i]);
            }
        }
    }

    /// <summary>
    /// Geometric Brownian motion price: Start · exp((r − σ²/2)·T + σ·√T·Z). With the default T = 0
    /// the exponent is 0, so it returns Start (1422).
    /// </summary>
    public static float Value(float Start = 1422f, float annualizedVolatility = 0.25f, float riskFreeRate = 0.0022f, float T = 0, float randomNumber = 0.5f) {
        float Z = randomNumber;
        float value = Start * Mathf.Exp((riskFreeRate - 0.5f * annualizedVolatility * annualizedVolatility) * T + annualizedVolatility * Mathf.Sqrt(T) * Z);
        return value;
    }

    /// <summary>
    /// Finds every GoldTerrainDigger in the scene and returns the one with the smallest squared
    /// distance to pos. Returns null when there are none.
    /// </summary>
    public GoldTerrainDigger FindNearestTerrain(Transform pos) {
        if (FindObjectsOfType<GoldTerrainDigger>().Length > 0) {
            GoldTerrainDigger minimalObj = FindObjectsOfType<GoldTerrainDigger>().OrderBy(o => (o.transform.position - pos.position).sqrMagnitude).First();
            return minimalObj;
        }
        return null;
    }

    public void AddGold(GoldTerrainDigger terrain, float gold) {
        // Gold is recorded only for terrains that belong to a lot in LotList that is rented. Gold
        // dug anywhere else is ignored.
        if (Singleton<LaptopGlobalManager>.Instance.LotList.Count > 0 && terrain != null) {
            LotDescriptor rentLot = Singleton<LaptopGlobalManager>.Instance.LotList.Find(p => p.Terrains.Contains(terrain.gameObject));
            if (rentLot != null && rentLot.IsRented) {
                if (CollectedGold.ContainsKey(terrain)) {
                    CollectedGold[terrain] += gold;
                }
                else {
                    CollectedGold.Add(terrain, gold);
                }
            }
        }
    }

    /// <summary>
    /// Charges ProvisionOfRent of each terrain's gold on lots that are both owned and rented. The
    /// charge comes from the player's gold first, and any remainder becomes a cash charge at the
    /// current price. Example: 100 g × 0.2 = 20 g with 5 g on hand leaves gold at 0 and takes
    /// round(15 × 0.03527396 × price) cash, which is 635 at a price of 1200. The map is then
    /// emptied.
    /// </summary>
    public void EvaluateRent() {
        foreach (KeyValuePair<GoldTerrainDigger, float> item in CollectedGold) {
            LotDescriptor rentLot = Singleton<LaptopGlobalManager>.Instance.LotList.Find(p => p.Terrains.Contains(item.Key.gameObject));
            if (rentLot.IsOwner && rentLot.IsRented) {
                float summ = item.Value * rentLot.ProvisionOfRent;
                // reducing of gold
                if (Singleton<GameStateManager>.Instance.Gold >= summ) {
                    Singleton<GameStateManager>.Instance.Gold -= summ;
                }
                else {
                    //take money
                    float lastg = Singleton<GameStateManager>.Instance.Gold;
                    summ -= lastg;
                    Singleton<GameStateManager>.Instance.Gold = 0;
                    // Grams are converted to ounces before multiplying by the price. Cash is not
                    // clamped and can go negative.
                    Singleton<GameStateManager>.Instance.Cash -= Mathf.RoundToInt(summ * GameStateManager.gram2oz * GetGoldPrice());
                }
            }
        }
        CollectedGold.Clear();
    }

    /// <summary>
    /// Pays one installment per credit: the remaining amount divided by the remaining days, with
    /// integer division. For 1000 over 3 days the payments are 333, 333 and 334, so the remainder
    /// falls on the last day. A credit is dropped once its days reach 0.
    /// </summary>
    public void GetCreditPart() {
        for (int i = 0; i < Credits.Count; i++) {
            Credit credit = Credits[i];
            int cash = credit.MoneyToPay / credit.DayToPay;
            credit.MoneyToPay -= cash;
            Singleton<GameStateManager>.Instance.Cash -= cash;
            credit.DayToPay--;
            if (credit.DayToPay <= 0) {
                Credits.RemoveAt(i);
                // Steps back after RemoveAt so the element that shifted into slot i is not
                // skipped.
                i--;
            }
        }
    }

    /// <summary>
    /// Writes a count key followed by indexed keys for each credit and each collected-gold entry,
    /// so a loader can read them back by index.
    /// </summary>
    public List<SaveSystem.XmlKey> Serialize() {
        List<SaveSystem.XmlKey> ret = new List<SaveSystem.XmlKey>();
        //Credits
        ret.Add(new SaveSystem.XmlKey("Credits_Count", Credits.Count));
        for (int i = 0; i < Credits.Count; i++) {
            ret.Add(new SaveSystem.XmlKey("Credits_Cash_" + i.ToString(), Credits[i].MoneyToPay));
            ret.Add(new SaveSystem.XmlKey("Credits_Day_" + i.ToString(), Credits[i].DayToPay));
        }
        //CollectedGold
        ret.Add(new SaveSystem.XmlKey("CollectedGoldC", CollectedGold.Count));
        int n = 0;
        foreach (KeyValuePair<GoldTerrainDigger, float> item in CollectedGold) {
            ret.Add(new SaveSystem.XmlKey("CollectedGoldKey" + n.ToString(), item.Key));
            ret.Add(new SaveSystem.XmlKey("CollectedGoldValue" + n.ToString(), item.Value));
            n++;
        }
        //others
        ret.Add(new SaveSystem.XmlKey("lastCreidtCheckDay", lastCreidtCheckDay));
        return ret;
    }

    public void AfterDeserialize() { }

    /// <summary>
    /// Waits 3 seconds, then checks every 2 seconds until the game is unpaused before showing the
    /// panel.
    /// </summary>
    public IEnumerator ShowDayPanelCorutine()
    {
        yield return new WaitForSeconds(3f);
        while (PauseManager.IsPaused())
            yield return new WaitForSeconds(2f);
        ShowDayPanel();
    }

    public void ShowDayPanel()
    {
        var setttings = SaveSystem.SaveManager.GetSettingsData();
        string header = new LocalizationKey("DAYILY_STATS_HEADER").GetLocalized();
        string body = string.Empty;
        // A SETTINGS_UNITS value of 1 selects ounces; any other value, or no key at all, shows
        // grams.
        if (setttings.HasKey("SETTINGS_UNITS") && setttings.GetInt("SETTINGS_UNITS") == 1)
        {
            body += new LocalizationKey("DAYILY_STATS_EARNED_GOLD_BY_WORKERS").GetLocalized() + ": " + string.Format("{0:0.000}", (Singleton<GameStatistics>.Instance.DayWorkersGold * GameStateManager.gram2oz)) + "oz" + System.Environment.NewLine;
        }
        else
        {
            body += new LocalizationKey("DAYILY_STATS_EARNED_GOLD_BY_WORKERS").GetLocalized() + ": " + string.Format("{0:0.000}", Singleton<GameStatistics>.Instance.DayWorkersGold) + "g" + System.Environment.NewLine;
        }

        body += new LocalizationKey("DAYILY_STATS_EARNED_MONEY_BY_WORKERS").GetLocalized() + ": " + Mathf.RoundToInt(Singleton<GameStatistics>.Instance.DayWorkersMoney).ToString() + "$" + System.Environment.NewLine;
        body += new LocalizationKey("DAYILY_STATS_MUD").GetLocalized() + ": " + string.Format("{0:0.000}", Singleton<GameStatistics>.Instance.DayMud) + System.Environment.NewLine;

        if (setttings.HasKey("SETTINGS_UNITS") && setttings.GetInt("SETTINGS_UNITS") == 1)
        {
            body += new LocalizationKey("DAYILY_STATS_GOLD").GetLocalized() + ": " + string.Format("{0:0.000}", (Singleton<GameStatistics>.Instance.DayEarnedGold * GameStateManager.gram2oz)) + "oz" + System.Environment.NewLine;
        }
        else
        {
            body += new LocalizationKey("DAYILY_STATS_GOLD").GetLocalized() + ": " + string.Format("{0:0.000}", Singleton<GameStatistics>.Instance.DayEarnedGold) + "g" + System.Environment.NewLine;
        }

        // Preview without side effects. x is rent taken as gold and y is rent taken as cash, both
        // computed before EvaluateRent actually charges them further down.
        Vector2 rentPart = CalcEvaluateRent();

        if(rentPart.x > 0)
        {
            if (setttings.HasKey("SETTINGS_UNITS") && setttings.GetInt("SETTINGS_UNITS") == 1)
            {
                body += new LocalizationKey("DAYILY_STATS_RENT_GOLD").GetLocalized() + ": " + string.Format("{0:0.000}", rentPart.x * GameStateManager.gram2oz) + "oz" + System.Environment.NewLine;
            }
            else
            {
                body += new LocalizationKey("DAYILY_STATS_RENT_GOLD").GetLocalized() + ": " + string.Format("{0:0.000}", rentPart.x) + "g" + System.Environment.NewLine;
            }
        }
        if (rentPart.y > 0)
        {
            body += new LocalizationKey("DAYILY_STATS_RENT_MONEY").GetLocalized() + ": "+ Mathf.FloorToInt(rentPart.y) + "$" + System.Environment.NewLine;
        }

        // Uses the same per-credit formula as GetCreditPart, so the amount shown matches what is
        // about to be charged.
        int CreditPart = 0;
        for (int i = 0; i < Credits.Count; i++)
        {
            Credit credit = Credits[i];
            CreditPart += credit.MoneyToPay / credit.DayToPay;
        }
        if(CreditPart > 0) body += new LocalizationKey("DAYILY_STATS_CREDIT_PART").GetLocalized() + ": " + CreditPart + "$" + System.Environment.NewLine;

        Singleton<TogglablePanel>.Instance.ShowTogglablePanelNoToggle(header, body);

        // The day's counters are reset only after they have been put into the panel text.
        Singleton<GameStatistics>.Instance.DayWorkersGold = 0;
        Singleton<GameStatistics>.Instance.DayWorkersMoney = 0;
        Singleton<GameStatistics>.Instance.DayMud = 0;
        Singleton<GameStatistics>.Instance.DayEarnedGold = 0;

        // Charges run after the preview has been built, and the DayStat recorded below captures
        // gold and cash after those charges.
        GetCreditPart();
        EvaluateRent();
        lastCreidtCheckDay = Singleton<GameStateManager>.Instance.DayCount;
        Singleton<GameStatistics>.Instance.DayStats.Add(new GameStatistics.DayStat(Singleton<GameStateManager>.Instance.Gold, Singleton<GameStateManager>.Instance.Cash));
        // Clearing the handle lets Update schedule the next day's panel.
        DayPanelCorutine = null;
    }

    /// <summary>
    /// Dry run of EvaluateRent that works on a local copy of the player's gold. Later terrains
    /// therefore see the gold already used by earlier ones, exactly as the real charge would.
    /// </summary>
    public Vector2 CalcEvaluateRent()
    {
        Vector2 w = Vector2.zero;
        float _currentGold = Singleton<GameStateManager>.Instance.Gold;
        foreach (KeyValuePair<GoldTerrainDigger, float> item in CollectedGold)
        {
            LotDescriptor rentLot = Singleton<LaptopGlobalManager>.Instance.LotList.Find(p => p.Terrains.Contains(item.Key.gameObject));
            if (rentLot.IsOwner && rentLot.IsRented)
            {
                float summ = item.Value * rentLot.ProvisionOfRent;
                // reducing of gold

                if (_currentGold >= summ)
                {
                    _currentGold -= summ;
                    w.x += summ;
                }
                else
                {
                    //take money
                    float lastg = _currentGold;
                    summ -= lastg;
                    _currentGold = 0;
                    w.y += Mathf.RoundToInt(summ * GameStateManager.gram2oz * GetGoldPrice());
                }
            }
        }
        return w;
    }
}
