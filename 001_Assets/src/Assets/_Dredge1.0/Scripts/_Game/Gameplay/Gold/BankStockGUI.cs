/*
 * Draws a gold price chart over the most recent stretch of game time, whose length in time units
 * is held in samples. SetupChart reads one price per unit from Finance, counting back from the
 * current game time, scales the curve between rounded bounds and places a marker for the current
 * price. It gets those bounds from ClampMaxMin, which also rebuilds the horizontal grid through
 * AddHorizontalLines and the time ticks through AddVerticalLines. GetText labels the ticks as
 * hours, weekdays, weeks or months depending on samples. Prices and labels are shown either as
 * read or multiplied by gram2oz, depending on the SETTINGS_UNITS setting.
 */
using UnityEngine;
using UnityEngine.UI;
using GoldDigger;
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine.UI.Extensions;
using SaveSystem;

namespace GoldDigger
{
    [BalanceSheet]
    public class BankStockGUI : TabWindowGUI
    {
        /// <summary>
        /// Offsets added to the day and month index when GetText picks weekday and month names.
        /// </summary>
        public int startDay;
        public int startMonth;
        /// <summary>
        /// Fallback labels used when the locale has no STOCK_DAYNAME_ or STOCK_MONTHNAME_ entry;
        /// GetText indexes them 0 to 6 and 0 to 11.
        /// </summary>
        public string[] DayNamesKeys = new string[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
        public string[] MonthNamesKeys = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "June", "July", "Aug", "Sept", "Oct", "Nov", "Dec" };
        public UILineRenderer LineRenderer;
        /// <summary>
        /// Width of the chart in game-time units; GetText handles 24, 168 and 744 specially and
        /// labels any other width by month.
        /// </summary>
        public int samples = 24;

        /// <summary>
        /// Per-sample-count overrides for the tick step and multiplier used by AddVerticalLines.
        /// </summary>
        [SerializeField]
        List<SamplesStep> _samplesStep;

        public Text MaxValue;
        public Text MinValue;

        public Text CurrentValue;
        public GameObject CurrentValueLine;

        public GameObject VerticalLineEnd;
        public GameObject VerticalLineStart;

        GameObject _verticalLinesParent;

        public Text DollarsPerOZ;

        public List<GameObject> HorizontalLines = new List<GameObject>();

        public List<BoldTextButton> XAxisScaleButton = new List<BoldTextButton>();

        /// <summary>
        /// Rebuilds the chart each time the tab is shown so it reflects the current game time.
        /// </summary>
        public override void Show()
        {
            base.Show();

            SetupChart();
        }

        public void ChangeSamples(int sampleCount)
        {
            samples = sampleCount;
            SetupChart();
        }

        /// <summary>
        /// Gives the chosen scale button the disabled look and resets the rest; the span itself
        /// changes through ChangeSamples.
        /// </summary>
        public void ButtonClicked(int btn)
        {
            for (int i = 0; i < XAxisScaleButton.Count; i++)
            {
                if (btn == i)
                {
                    XAxisScaleButton[i].SetDisabled();
                }
                else
                {
                    XAxisScaleButton[i].SetNormal();
                }
            }
        }


        public void SetupChart()
        {
            List<float> samplesList = new List<float>();
            int gameTime = Mathf.FloorToInt(Singleton<GameStateManager>.Instance.GameTime);
            // Above 2000 units only every second price is read, halving the number of points.
            int sampleStep = 1;
            if (samples > 2000)
            {
                sampleStep++;
            }

            // Walks back from the current time; the list is then reversed so index 0 holds the
            // oldest price.
            for (int i = gameTime; i > gameTime - Mathf.FloorToInt(samples); i -= sampleStep)
            {
                samplesList.Add(Singleton<Finance>.Instance.GetGoldPrice(i));
            }
            samplesList.Reverse();

            float minValue = float.PositiveInfinity;
            float maxValue = 0;
            // Only positive prices count toward the bounds, so zero entries do not pull the
            // minimum down.
            maxValue = Mathf.Max(samplesList.Where(p => p > 0).ToArray());
            minValue = Mathf.Min(samplesList.Where(p => p > 0).ToArray());

            // A flat history would make the range zero and the division below undefined, so it is
            // widened by 0.1 each way.
            if (minValue == maxValue)
            {
                minValue -= 0.1f;
                maxValue += 0.1f;
            }

            // Bounds are floored and ceiled to whole values and then snapped to grid steps; this
            // call also rebuilds both sets of grid lines.
            ClampMaxMin(Mathf.FloorToInt(minValue), Mathf.CeilToInt(maxValue), out minValue, out maxValue);

            float currentGoldPrice = Singleton<Finance>.Instance.GetGoldPrice(gameTime);
            List<Vector2> points = new List<Vector2>();
            for (int i = 0; i < samplesList.Count; i++)
            {
                if (samplesList[i] > 0)
                {
                    // x spreads by index from 0 to 1 and y maps the price into the bounds as 0 to
                    // 1; a skipped price leaves a gap without shifting later points.
                    points.Add(new Vector2(i / ((samplesList.Count - 1) * 1f), (samplesList[i] - minValue) / (maxValue - minValue)));
                }
            }
            LineRenderer.Points = points.ToArray();
            LineRenderer.Refresh();

            // Maps the price to -1..1 around the middle of the chart, then to ±270 local units.
            // Example: bounds 100 to 120 and price 115 give 0.5, placed at 135.
            float currentLinePlace = ((currentGoldPrice - minValue) / (maxValue - minValue) - 0.5f) * 2;
            CurrentValueLine.transform.localPosition = new Vector3(CurrentValueLine.transform.localPosition.x, currentLinePlace * 270, CurrentValueLine.transform.localPosition.z);

            SaveData data = SaveManager.GetSettingsData();
            // A setting value of 1 shows prices as read with a $/oz label; any other or missing
            // value multiplies them by gram2oz and labels them $/g.
            if (data.HasKey("SETTINGS_UNITS") && data.GetInt("SETTINGS_UNITS") == 1)
            {
                CurrentValueLine.transform.Find("Value").GetComponent<Text>().text = string.Format("{0:0.00}", currentGoldPrice);
                MaxValue.text = string.Format("{0:0.00}", maxValue);
                MinValue.text = string.Format("{0:0.00}", minValue);
                CurrentValue.text = string.Format("{0:0.00}", currentGoldPrice);
                DollarsPerOZ.text = "$/oz";
            }
            else
            {
                CurrentValueLine.transform.Find("Value").GetComponent<Text>().text = string.Format("{0:0.00}", currentGoldPrice * GameStateManager.gram2oz);
                MaxValue.text = string.Format("{0:0.00}", maxValue * GameStateManager.gram2oz);
                MinValue.text = string.Format("{0:0.00}", minValue * GameStateManager.gram2oz);
                CurrentValue.text = string.Format("{0:0.00}", currentGoldPrice * GameStateManager.gram2oz);
                DollarsPerOZ.text = "$/g";
            }
        }

        /// <summary>
        /// Picks a grid step from allowed by range: it scans from the largest entry down to index
        /// 1, stops at the first one the range exceeds and takes the next smaller entry. Max is
        /// raised to the next multiple of that step above it and min lowered to a multiple.
        /// Example: 100 to 113 has range 13, first exceeded entry 10, step 7.5, bounds 97.5 to 120.
        /// </summary>
        public void ClampMaxMin(float min, float max, out float omin, out float omax)
        {
            float[] allowed = { 1, 2, 2.5f, 4, 5, 7.5f, 10, 15, 20, 25, 50, 100, 250, 1000 };

            int allowedIndez = 0;
            for (int i = allowed.Length - 1; i > 0; i--)
            {
                // A range of 2 or less never matches, leaving index 0 and a step of 1; a range
                // over 2 but at most 2.5 stops at index 1 and keeps that step, 2.
                if ((max - min) > allowed[i])
                {
                    allowedIndez = i > 1 ? i - 1 : i;
                    break;
                }
            }
            max += allowed[allowedIndez] - max % allowed[allowedIndez];
            min -= min % allowed[allowedIndez];

            omin = min;
            omax = max;

            AddHorizontalLines(min, max, allowed[allowedIndez]);
            AddVerticalLines();
        }

        /// <summary>
        /// Replaces the grid rows with one clone of the min-label row per step from min, spaced
        /// evenly between the min and max rows and labelled with its value.
        /// </summary>
        public void AddHorizontalLines(float min, float max, float diff)
        {
            float count = (max - min) / diff;
            // The decrement and increment cancel, so i stays 0 and the first entry is removed
            // until the list is empty.
            for (int i = 0; i < HorizontalLines.Count; i--, i++)
            {
                Destroy(HorizontalLines[i].gameObject);
                HorizontalLines.RemoveAt(i);
            }

            // count is a float, so a fractional count produces one more row, as if rounded up.
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(MinValue.transform.parent.gameObject, MinValue.transform.parent.parent);
                go.name = (min + diff * i).ToString();
                SaveData data = SaveManager.GetSettingsData();

                if (data.HasKey("SETTINGS_UNITS") && data.GetInt("SETTINGS_UNITS") == 1)
                {
                    go.transform.Find("Value").GetComponent<Text>().text = string.Format("{0:0.00}", (min + diff * i));
                }
                else
                {
                    go.transform.Find("Value").GetComponent<Text>().text = string.Format("{0:0.00}", (min + diff * i)*GameStateManager.gram2oz);
                }
                HorizontalLines.Add(go);
                // Row i sits i/count of the way up, so row 0 overlays the min row and no clone
                // lands on the max row.
                go.transform.localPosition = Vector3.Lerp(MinValue.transform.parent.localPosition, MaxValue.transform.parent.localPosition, i / count);
            }
        }

        /// <summary>
        /// Inspector entry: when samples matches, step and multiplier replace the defaults in
        /// AddVerticalLines.
        /// </summary>
        [Serializable]
        private class SamplesStep
        {
            public int samples;
            public int step;
            public int multiplier;
        }


        /// <summary>
        /// Rebuilds the time ticks under a fresh parent, so destroying the old parent clears the
        /// previous ticks.
        /// </summary>
        public void AddVerticalLines()
        {
            int DT = 2;

            if (_verticalLinesParent != null)
            {
                Destroy(_verticalLinesParent);
            }

            _verticalLinesParent = new GameObject("VerticalLinesParent");
            _verticalLinesParent.transform.SetParent(LineRenderer.transform.transform, false);

            int gameTime = Mathf.FloorToInt(Singleton<GameStateManager>.Instance.GameTime);
            // By default there is one tick per 24 units, so 168 samples gives a multiplier of 7,
            // and every second tick is drawn (DT 2) unless a table entry overrides both.
            int multiplier = Mathf.FloorToInt(samples / 24f);
            float sample = 0;
            var zerosteps = _samplesStep.FirstOrDefault(x => x.samples == samples);
            if (zerosteps != null)
            {
                DT = zerosteps.step;
                multiplier = zerosteps.multiplier;
            }
            List<int> rengeList = new List<int>();
            Debug.Log(string.Format("Samples:{0}, Multiplier: {1}, Step: {2}", samples, multiplier, DT));

            // realUnits is how many tick spacings fit across the chart, and step is each spacing
            // in local units.
            float realUnits = (float)samples / multiplier;
            // mod is how far the current time is into the current period (the sample span, or 744
            // units beyond 168) and shifts the ticks left so they fall on period boundaries.
            float mod = gameTime % ((float)samples);

            if (samples > 7 * 24)
            {
                mod = gameTime % (31 * 24);
            }

            float renge = Mathf.Abs(VerticalLineEnd.transform.localPosition.x - VerticalLineStart.transform.localPosition.x);
            float step = renge / realUnits;

            Vector3 startpos = VerticalLineEnd.transform.localPosition;
            // The 24-unit view ticks back from the current time itself; other views tick at
            // multiples of multiplier counted from time 0.
            if (samples == 24)
            {
                for (int i = gameTime; i > gameTime - Mathf.FloorToInt(samples); i -= multiplier)
                {
                    rengeList.Add(i);
                }
                rengeList.Reverse();
            }
            else
            {
                for (int i = 0; i < gameTime; i += multiplier)
                {
                    rengeList.Add(i);
                }
                sample = step * (mod / samples);

                if (samples > 7 * 24)
                {
                    sample = step * (mod / (31 * 24));
                }

                startpos.x -= sample;
            }
            // Ticks are laid from newest to oldest, right to left, each placed by its distance
            // from the newest entry. Every DT-th one is drawn, and drawing stops once a tick would
            // fall left of the chart start.
            for (int i = rengeList.Count - 1; i >= 0; )
            {
                Vector3 pos = startpos;
                pos.x -= step * (rengeList.Count - i - 1);
                if (pos.x < VerticalLineStart.transform.localPosition.x)
                    break;

                // On longer views the newest tick also gets a line one step to its right, kept if
                // it lies within 100 units past the chart end.
                if (samples > 24 && i == rengeList.Count - 1)
                {
                    Vector3 posEnd = pos;
                    posEnd.x += step ;
                    if (posEnd.x < VerticalLineEnd.transform.localPosition.x + 100)
                    {
                        GameObject lineEnd = Instantiate(VerticalLineStart);
                        lineEnd.transform.SetParent(_verticalLinesParent.transform, false);
                        lineEnd.SetActive(true);
                        lineEnd.GetComponent<RectTransform>().sizeDelta = new Vector2(3, 545);
                        lineEnd.transform.localPosition = posEnd;
                        Text textEnd = lineEnd.transform.GetComponentInChildren<Text>();
                        var text1 = GetText(0, i+1, samples, gameTime);
                        textEnd.text = text1;
                    }                  
                }

                GameObject line = Instantiate(VerticalLineStart);
                line.transform.SetParent(_verticalLinesParent.transform, false);
                line.SetActive(true);
                line.GetComponent<RectTransform>().sizeDelta = new Vector2(3, 545);
                line.transform.localPosition = pos;
                Text text = line.transform.GetComponentInChildren<Text>();
                var text2 = GetText(rengeList[i], i, samples, gameTime);
                text.text = text2;

                i -= DT;
            }
        }

        /// <summary>
        /// Label for a tick: for 24 the hour of value, with 0 shown as 24; for 168 the weekday of
        /// value; for 744 the word Week and the tick index; otherwise the month from the tick
        /// index. Localized text is used when present.
        /// </summary>
        public string GetText(int value, int i, int samples, int gameTime)
        {
            if (samples == 24)
            {
                int hour = value % 24;
                if (hour == 0)
                    return "24";
                else
                    return hour.ToString();
            }
            if (samples == 7 * 24)
            {
                int day = 0;
                try
                {
                    // Example: startDay 2 and value 50 give (2 + 2) % 7 = 4, which falls back to
                    // Fri.
                    day = (startDay + value / 24) % 7;
                }
                catch { }               
                string loca = LocaleManager.GetValue("STOCK_DAYNAME_" + day);
                if (string.IsNullOrEmpty(loca))
                {
                    return DayNamesKeys[day];
                }
                else
                {
                    return loca;
                }
            }
            if (samples == 31 * 24)
            {
                int week = gameTime / 168;
                string loca = LocaleManager.GetValue("STOCK_WEEK");
                if (string.IsNullOrEmpty(loca))
                {
                    return "Week " + (i);
                }
                else
                {
                    return loca + " " + (i);
                }
            }
            int month = gameTime / (31 * 24);
            int monthInYear = 0;
            try
            {
                // Months follow the tick index i, not the time value. Example: startMonth 10 and i
                // 5 give 3, which falls back to Apr.
                monthInYear = (startMonth + i % 12) % 12;
            }
            catch { }           
            string loca2 = LocaleManager.GetValue("STOCK_MONTHNAME_" + monthInYear);
            if (string.IsNullOrEmpty(loca2))
            {
                return MonthNamesKeys[monthInYear];
            }
            else
            {
                return loca2;
            }
        }
    }
}
