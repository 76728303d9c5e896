/*
 * Holds the player's gold and cash and the in-game clock, and advances the clock every frame by
 * TimeScale. The Gold and Cash properties route writes through SetGold and SetCash, which mirror
 * the values to the SR debugger options. SetGold also clamps gold at 0 and reports it to
 * MissionManager. Hours of game time are turned into a day count, a weekday and a month name, and
 * the state is written out as keyed values for the save system.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DalvoDor.EGSystem;

namespace GoldDigger
{
    /// <summary>
    /// This class pretty much stores all the data you need to know about the current state of the game
    /// </summary>
    public class GameStateManager : Singleton<GameStateManager>, SaveSystem.ISerializableComponent
    {
        string[] DayNames = new string[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
        string[] MonthNames = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "June", "July", "Aug", "Sept", "Oct", "Nov", "Dec" };
        /// <summary>
        /// Fixed month lengths with no leap years, 365 days in total, which matches the 8760-hour
        /// wrap in GetMonthName.
        /// </summary>
        int[] MonthDayCount = new int[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

        /// <summary>
        /// Grams to ounces. Gold is stored in grams everywhere, and this factor is applied only
        /// when showing ounces or pricing gold.
        /// </summary>
        public static float gram2oz = 0.03527396f;
        public static float litersToGallons = 0.26417205f;
        public static float kmhToMph = 0.6213712f;
        [SerializeField] float _gold = 1f;
        [SerializeField] float _cash = 10000f;
        /// <summary>
        /// Game hours run TimeScale times faster than real time: at 48, one game day of 24 h takes
        /// 1800 real seconds.
        /// </summary>
        public float TimeScale = 48;
        public int Season = 2; // 0 1 2(spring 0,summer 1,autumn 2)
        /// <summary>
        /// Starting 8 hours after StartGameTime makes DayCount equal 1 at the start: ceil(8 / 24) =
        /// 1.
        /// </summary>
        public float GameTime = 200; // hours in game
        public static float FuelConsumptionMultiply = 1f;

        public bool TransportBuyed = false;
        public bool WorkersBuyed = false;
        public bool MoneyEventShowed = false;
        public float SumOfMeltedGold = 0;
        public static float StartGameTime = 192f;
        float _lastgold = 0f;
        float _lastsend = 0f;
        float _timetosent = 0f;
        public bool PickupHoodTuned = false;
        Coroutine _analyticsC;
        EGEngine Engine;

        public List<int> ToggleWindows = new List<int>();

        public int DayCount
        {
            get
            {
                // The count increases just after each 24-hour mark past StartGameTime: 216 gives 1
                // and 216.1 gives 2.
                return Mathf.CeilToInt((GameTime - StartGameTime) / 24f);
            }
        }

        public float Gold
        {
            get
            {
                return _gold;
            }
            set
            {
                SetGold(value);
            }
        }

        public float Cash
        {
            get
            {
                return _cash;
            }
            set
            {
                SetCash(value);
            }
        }

        public static string GetFormatedGold()
        {
            var setttings = SaveSystem.SaveManager.GetSettingsData();
            if(setttings.HasKey("SETTINGS_UNITS") && setttings.GetInt("SETTINGS_UNITS") == 1)
            {
                return string.Format("{0:0.00}", Singleton<GameStateManager>.Instance.Gold * gram2oz);
            }
            // Grams are shown with two decimals and no unit suffix here, unlike in the overload
            // below.
            return string.Format("{0:0.00}", Singleton<GameStateManager>.Instance.Gold);
        }

        public static string GetFormatedGold(float gold)
        {
            var setttings = SaveSystem.SaveManager.GetSettingsData();
            if(setttings.HasKey("SETTINGS_UNITS") && setttings.GetInt("SETTINGS_UNITS") == 1)
            {
                return string.Format("{0:0.00} " + "oz", (gold * gram2oz));
            }
            // Grams are rounded to whole numbers, while ounces keep two decimals.
            return string.Format("{0:0} " + "g", (gold));
        }

        public float FuelPrice
        {
            get
            {
                var setttings = SaveSystem.SaveManager.GetSettingsData();
                // When the promo option is on, fuel is nearly free. Otherwise it follows the gold
                // price: a price of 1200 gives 2.
                if (setttings.HasKey("OPTIONS_ONE_PROMO") && setttings.GetInt("OPTIONS_ONE_PROMO") == 1)
                {
                    return 0.0001f;
                }
                return Singleton<Finance>.Instance.GetGoldPrice() / 600f;
            }
        }

        public override void Awake()
        {
            base.Awake();
            // Serialize writes the weather and day-cycle keys only when this lookup found an
            // EGEngine.
            Engine = FindObjectOfType<EGEngine>();
        }

        void Start()
        {
            if (SROptions.Current != null)
            {
                SROptions.Current.Gold = Gold;
                SROptions.Current.Cash = Cash;
                SROptions.Current.OnValueChanged += SRCheats_OnValueChanged;
            }
            _lastsend = Time.time;
            _lastgold = Gold;
        }

        void Update()
        {
            // Time.deltaTime is in seconds, so dividing by 3600 turns it into hours before
            // TimeScale is applied.
            GameTime += Time.deltaTime / 3600f * TimeScale;
        }

        // Callback for when SR Debugger's options have been changed.
        void SRCheats_OnValueChanged(SROptions.EValueType type, object value)
        {
            // Writes the fields directly, bypassing SetGold, so debugger edits are neither clamped
            // nor reported to missions. The casts require value to hold a boxed float or int.
            if (type == SROptions.EValueType.CASH)
            {
                _cash = (float)value;
            }
            else if (type == SROptions.EValueType.GOLD)
            {
                _gold = (float)value;
            }
            else if (type == SROptions.EValueType.SEASON)
            {
                Season = (int)value;
            }
        }

        /// <summary>
        /// Returns false when no object has that name or it has no GoldTerrainDigger.
        /// </summary>
        public bool CheckOwner(string terrainName)
        {
            GameObject terrain = GameObject.Find(terrainName);
            if(terrain == null)
            {
                return false;
            }
            GoldTerrainDigger digger = terrain.GetComponent<GoldTerrainDigger>();
            if(digger == null)
            {
                return false;
            }
            return digger.IsOwner;
        }

        public void SetOwner(LotDescriptor terrain, bool IsOvner)
        {
            foreach (GameObject Teritory in terrain.Terrains)
            {
                Teritory.GetComponent<GoldTerrainDigger>().IsOwner = IsOvner;
            }
        }

        public void SetRent(LotDescriptor terrain, bool IsRent)
        {
            foreach (GameObject Teritory in terrain.Terrains)
            {
                Teritory.GetComponent<GoldTerrainDigger>().IsOwner = IsRent;
            }
        }

        public void SetGold(float gold)
        {
            _gold = gold;
            // Negative gold is stored as 0, while the mission event below receives the requested
            // value converted to ounces.
            if (_gold < 0) _gold = 0;

            if (SROptions.Current != null)
            {
                SROptions.Current.Gold = _gold;
            }
            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.CollectGold, null, null, gold * GameStateManager.gram2oz);
        }

        /// <summary>
        /// Cash has no lower bound, so daily charges can push it below zero.
        /// </summary>
        public void SetCash(float cash)
        {
            _cash = cash;
            if (SROptions.Current != null)
            {
                SROptions.Current.Cash = _cash;
            }
        }

        public string GetDayName()
        {
            return GetDayName(GameTime);
        }

        public string GetDayName(float time)
        {
            // Hour 0 falls on a Monday: hour 200 is day 8, 8 % 7 = 1, which gives "Tue".
            return DayNames[Mathf.FloorToInt(time / 24f) % 7];
        }

        public string GetMonthName()
        {
            return GetMonthName(GameTime);
        }

        /// <summary>
        /// Wraps time to one 8760-hour year, then adds month lengths until the total passes time.
        /// For hour 800, January ends at 744 and February at 1416, so the loop stops with day = 2
        /// and returns "Feb".
        /// </summary>
        public string GetMonthName(float time)
        {
            int day = 0;
            float counter = 0;
            time %= 8760;
            while(counter <= time)
            {
                counter += MonthDayCount[day % 12] * 24;
                day++;
            }

            return MonthNames[Mathf.Max(day - 1, 0) % 12];
        }

        public bool GetTogglableWindowShow(TogglablePanel.WindowType type)
        {
            // ToggleWindows lists the windows that are suppressed, so a window is shown only when
            // its type is absent.
            return !ToggleWindows.Exists(p => p == (int)type);
        }

        public List<SaveSystem.XmlKey> Serialize()
        {
            List<SaveSystem.XmlKey> ret = new List<SaveSystem.XmlKey>();
            ret.Add(new SaveSystem.XmlKey("Cash", _cash));
            ret.Add(new SaveSystem.XmlKey("Gold", _gold));
            ret.Add(new SaveSystem.XmlKey("GameTime", GameTime));
            ret.Add(new SaveSystem.XmlKey("Season", Season));
            ret.Add(new SaveSystem.XmlKey("SumOfMeltedGold", SumOfMeltedGold));
            ret.Add(new SaveSystem.XmlKey("TransportBuyed", TransportBuyed));
            ret.Add(new SaveSystem.XmlKey("WorkersBuyed", WorkersBuyed));
            ret.Add(new SaveSystem.XmlKey("MoneyEventShowed", MoneyEventShowed));
            ret.Add(new SaveSystem.XmlKey("ToggleWindows_Count", ToggleWindows.Count));
            ret.Add(new SaveSystem.XmlKey("PickupHoodTuned", PickupHoodTuned));
            for (int i = 0; i < ToggleWindows.Count; i++) {
                ret.Add(new SaveSystem.XmlKey("ToggleWindows_" + i.ToString(), ToggleWindows[i]));
            }
            if (Engine)
            {
                ret.Add(new SaveSystem.XmlKey("CurrentCycleTime", Engine.TimeModule.GetDayProgress));
                ret.Add(new SaveSystem.XmlKey("WeatherNow", Engine.LoadedPreset.WeatherNow.Name));
                ret.Add(new SaveSystem.XmlKey("WeatherForecast", Engine.LoadedPreset.WeatherForecast.Name));
                ret.Add(new SaveSystem.XmlKey("NextWeatherChangeTime", Engine.WeatherModule.NextWeatherChangeTime));
            }
            return ret;
        }

        public void AfterDeserialize()
        {
            // Shows the dig-tube hint panel half a second after loading. Its second-to-last
            // argument names the window type the hint is filed under.
            Singleton<TogglablePanel>.Instance.ShowTogglablePanelDelayed("TOGGLE_WINDOW_DIGTUBE_HEADER", "TOGGLE_WINDOW_DIGTUBE_BODY", TogglablePanel.WindowType.DigTube, 0.5f);
        }
    }
}
