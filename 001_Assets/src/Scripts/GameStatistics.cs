using System.Collections.Generic;
using GoldDigger;
using SaveSystem;

// Running statistics: fuel, kilometres and money in total, the day's gold and mud (shown in the
// daily report, then reset by Finance), one DayStat per day, and gold and mud per claim.
// Serialize/Deserialize also carry them into the next season (HotelGUI -> LevelLoadingManager).
public class GameStatistics : Singleton<GameStatistics>, ISerializableComponent
{
    public class DayStat
    {
        public float Gold;
        public float Cash;

        public DayStat(float gold, float cash)
        {
            Gold = gold;
            Cash = cash;
        }
    }

    public float UsedFuel;
    public float DayWorkersGold;
    public float DayWorkersMoney;
    public float DayMud;
    public float DayEarnedGold;
    public float DriveKilometers;
    public float EarnMoney;
    public List<DayStat> DayStats = new List<DayStat>();

    private readonly Dictionary<string, float> _lotGold = new Dictionary<string, float>();
    private readonly Dictionary<string, float> _lotMud = new Dictionary<string, float>();

    public void AddMud(LotDescriptor lot, float volume)
    {
        DayMud += volume;
        AddToLot(_lotMud, lot, volume);
    }

    public void AddGold(LotDescriptor lot, float gold)
    {
        DayEarnedGold += gold;
        AddToLot(_lotGold, lot, gold);
    }

    private static void AddToLot(Dictionary<string, float> perLot, LotDescriptor lot, float value)
    {
        if (lot == null || lot.LotName == null)
            return;
        float sum;
        perLot.TryGetValue(lot.LotName, out sum);
        perLot[lot.LotName] = sum + value;
    }

    public List<XmlKey> Serialize()
    {
        List<XmlKey> keys = new List<XmlKey>
        {
            new XmlKey("UsedFuel", UsedFuel),
            new XmlKey("DayWorkersGold", DayWorkersGold),
            new XmlKey("DayWorkersMoney", DayWorkersMoney),
            new XmlKey("DayMud", DayMud),
            new XmlKey("DayEarnedGold", DayEarnedGold),
            new XmlKey("DriveKilometers", DriveKilometers),
            new XmlKey("EarnMoney", EarnMoney)
        };
        for (int i = 0; i < DayStats.Count; i++)
        {
            keys.Add(new XmlKey("DayStatGold" + i, DayStats[i].Gold));
            keys.Add(new XmlKey("DayStatCash" + i, DayStats[i].Cash));
        }
        foreach (KeyValuePair<string, float> lot in _lotGold)
            keys.Add(new XmlKey("LotGold_" + lot.Key, lot.Value));
        foreach (KeyValuePair<string, float> lot in _lotMud)
            keys.Add(new XmlKey("LotMud_" + lot.Key, lot.Value));
        return keys;
    }

    public void Deserialize(List<XmlKey> data)
    {
        UsedFuel = Read(data, "UsedFuel");
        DayWorkersGold = Read(data, "DayWorkersGold");
        DayWorkersMoney = Read(data, "DayWorkersMoney");
        DayMud = Read(data, "DayMud");
        DayEarnedGold = Read(data, "DayEarnedGold");
        DriveKilometers = Read(data, "DriveKilometers");
        EarnMoney = Read(data, "EarnMoney");
        DayStats.Clear();
        for (int i = 0; data.Exists(k => k.Key == "DayStatGold" + i); i++)
            DayStats.Add(new DayStat(Read(data, "DayStatGold" + i), Read(data, "DayStatCash" + i)));
        _lotGold.Clear();
        _lotMud.Clear();
        foreach (XmlKey key in data)
        {
            if (key.Key.StartsWith("LotGold_"))
                _lotGold[key.Key.Substring(8)] = key.GetFloat();
            else if (key.Key.StartsWith("LotMud_"))
                _lotMud[key.Key.Substring(7)] = key.GetFloat();
        }
    }

    public void AfterDeserialize()
    {
    }

    private static float Read(List<XmlKey> data, string name)
    {
        XmlKey key = data.Find(k => k.Key == name);
        return key != null ? key.GetFloat() : 0f;
    }
}
