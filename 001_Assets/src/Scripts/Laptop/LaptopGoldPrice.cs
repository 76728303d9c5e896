/*
 * Draws the gold price history as a line chart over a window of game hours and shows the current
 * price. sliderVal places the newer end of the window at that fraction of
 * GameStateManager.GameTime, and endStartDiff sets how many hours back the window reaches. Refresh
 * reads one price per whole hour from Finance, normalizes the prices into the unit square for the
 * UILineRenderer and labels the ends in hours before now. Update calls Refresh every frame while
 * the window is shown, and once when Test is set, in the editor too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace GoldDigger {
    [ExecuteInEditMode()]
    public class LaptopGoldPrice : LaptopWindow {
        public List<Vector2> GoldPrices = new List<Vector2>();

        public UILineRenderer LineRenderer;

        public Text Max;
        public Text Min;
        public Text StartText;
        public Text EndText;

        public Text CurrentPrice;

        public bool Test = true;

        public float hourInStart = 10f;
        public float hourInGameEnd = 20f;

        public List<float> Prices = new List<float>();

        public float endStartDiff = 10f;

        public bool GenerateRandomNumbers;

        public bool Showed = false;

        public float sliderVal;
        private void Update() {
            if(Test) {
                Refresh();
            }

            if(GenerateRandomNumbers) {
                GenerateRandomNumbers = false;
            }

            if(Showed) {
                Refresh();
            }
        }

        public override void Show() {
            Showed = true;
            base.Show();
        }
        public override void Hide() {
            Showed = false;
            base.Hide();
        }


        public void ZoomOut() {
            // Refresh recomputes the older end from endStartDiff, so the lasting effect is a wider
            // span: 10 becomes 20.
            endStartDiff += 10f;
            hourInGameEnd = hourInStart + endStartDiff;
            hourInGameEnd = Mathf.Clamp(hourInGameEnd, hourInStart + 1, GameStateManager.Instance.GameTime);
            hourInGameEnd = Mathf.RoundToInt(hourInGameEnd);
        }

        public void ZoomIn() {
            // The span never drops below 1 hour.
            endStartDiff = Mathf.Max(endStartDiff - 10f, 1f);
            hourInGameEnd = hourInStart + endStartDiff;
            hourInGameEnd = Mathf.Clamp(hourInGameEnd, hourInStart + 1, GameStateManager.Instance.GameTime);
            hourInGameEnd = Mathf.RoundToInt(hourInGameEnd);
        }

        public void SetStart(float val) {
            sliderVal = val;
        }


        public void Refresh() {
            hourInStart = GameStateManager.Instance.GameTime*sliderVal;
            // hourInGameEnd is the older end. GameTime 100 and sliderVal 0.5 put hourInStart at
            // 50, and a span of 10 puts hourInGameEnd at 40, giving hours 40 to 50 and 11 prices.
            hourInGameEnd = hourInStart - endStartDiff;

            Prices.Clear();



            for (int i = Mathf.FloorToInt(hourInGameEnd); i < Mathf.FloorToInt(hourInStart)+1; i++) {
                Prices.Add(Finance.Instance.GetGoldPrice(i));
            }

            Test = false;
            float min = Mathf.Infinity;
            float max = 0;
            max = Mathf.Max(Prices.ToArray());
            min = Mathf.Min(Prices.ToArray());

            // Widens equal bounds by 0.1 so the normalization below never divides by zero.
            if(min == max) {
                min -= 0.1f;
                max += 0.1f;
            }

            Max.text = string.Format("{0:00}", max);
            Min.text = string.Format("{0:00}", min);
            // The labels show hours before now: in the example above, 50 and 60.
            StartText.text = string.Format("{0:00}", (GameStateManager.Instance.GameTime - hourInStart));
            EndText.text = string.Format("{0:00}", (GameStateManager.Instance.GameTime - hourInGameEnd));

            float pr = Finance.Instance.GetGoldPrice(Mathf.FloorToInt(GameStateManager.Instance.GameTime));
            CurrentPrice.text = string.Format("{0:00.0000}", pr);

            GoldPrices.Clear();

            for (int i = 0; i < Prices.Count; i++) {
                // x runs from 0 to (n-1)/n, and y runs from 0 at the lowest price to 1 at the
                // highest.
                GoldPrices.Add(new Vector2(i / (Prices.Count * 1.0f), (Prices[i] - min) / (max - min)));
            }

            LineRenderer.Points = GoldPrices.ToArray();
            LineRenderer.Refresh();
        }
    }

}
