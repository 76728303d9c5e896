/*
 * Sells fuel for a stationary station as a queued delivery instead of filling it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SaveSystem;
namespace GoldDigger
{
    public class FuelStationStationaryGUI : FuelStationGUI
    {
        public FuelStationController MyFuelStation;

        public PromptGUI FuelDelivery;

        public override void Submit()
        {
            if (GameStateManager.Instance.Cash < Mathf.RoundToInt((FuelCircle.fillAmount * maxFuel) * GameStateManager.Instance.FuelPrice))
            {
                NoMoneyPrompt.Show();
            }
            else
            {
                GameStateManager.Instance.Cash -= Mathf.RoundToInt((FuelCircle.fillAmount * maxFuel) * GameStateManager.Instance.FuelPrice);
                FuelDelivery.Show();

                // Cash is taken now and an IncomingFueling is queued. The delivery time is
                // GameTime divided by 24, passed through Mathf.CeilToInt and multiplied by 24, so
                // it falls on a multiple of 24.
                float FuelDeliveryTime = Mathf.CeilToInt(GameStateManager.Instance.GameTime / 24) * 24;
                MyFuelStation.IncomingFuelDelivery.Add(new FuelStationController.IncomingFueling(FuelCircle.fillAmount * maxFuel, FuelDeliveryTime));
            }
        }

        public override void Show()
        {
            FuelCircle.fillAmount = 0;
            float IncomingFuel = 0;
            foreach(FuelStationController.IncomingFueling p in MyFuelStation.IncomingFuelDelivery)
            {
                IncomingFuel += p.Capacity;
            }
            // Fuel already on order counts against the room. With a capacity of 1000, 400 stored
            // and 300 incoming, 300 can still be ordered.
            maxFuel = MyFuelStation.MaxCapacity - MyFuelStation.CurrentCapacity - IncomingFuel;
            UpdateText();
            BaseShow();
        }
    }
}
