/*
 * Lets the player pick an amount of fuel on a fill circle and pays for it from cash. Show works
 * out the room left, either in the tank of the machine the fuel consumer sits under or in its fuel
 * station. The circle's fillAmount is the fraction of that room being bought. Update moves the
 * fraction while a button is held, UpdateText shows amounts in liters or gallons, and both Submit
 * and Back hand the pistol back to the gravity gun.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GoldDigger;
using SaveSystem;

public class FuelStationGUI : ShopGUI
{
    public Image FuelCircle;
    public FuelConsumer MyFuelConsumer;
    public Text FuelPrice, FuelCount, FuelCount2, Price, Liters,PricePerLitre;
    public Holdable PistolToDetach;
    public float maxFuel;
    public BoldTextButton More, Less;
    public PromptGUI NoMoneyPrompt;
    public Text Lit;

    public override void Show()
    {
        FuelCircle.fillAmount = 0;
        MachineController pistol = MyFuelConsumer.GetComponentInParent<MachineController>();
        if (pistol)
        {
            // Room left in the tank: with TankPct 0.25 and a capacity of 200, that is 150 liters.
            maxFuel = (1f - pistol.Fuel.TankPct) * pistol.Fuel.FuelMaxCapacity;
        }
        else
        {
            maxFuel = MyFuelConsumer.MyFuelStation.MaxCapacity - MyFuelConsumer.MyFuelStation.CurrentCapacity;
        }
        UpdateText();

        base.Show();
    }

    public override void Submit()
    {
        // Cost is the amount times the fuel price, rounded to whole cash, so half of 150 liters at
        // 2 per liter costs 150.
        if (GameStateManager.Instance.Cash < Mathf.RoundToInt((FuelCircle.fillAmount * maxFuel) * GameStateManager.Instance.FuelPrice))
        {
            NoMoneyPrompt.Show();
        }
        else
        {
            MachineController pistol = MyFuelConsumer.GetComponentInParent<MachineController>();
            if (pistol)
            {
                pistol.Fuel.FuelCurrentCapacity += FuelCircle.fillAmount * maxFuel;
            }
            else
            {
                MyFuelConsumer.MyFuelStation.CurrentCapacity += FuelCircle.fillAmount * maxFuel;
            }
            GameStateManager.Instance.Cash -= Mathf.RoundToInt((FuelCircle.fillAmount * maxFuel) * GameStateManager.Instance.FuelPrice);
            base.Submit();
            Back();

            PistolToDetach.Detach();
            GravityGun.Instance.PickObject(PistolToDetach.gameObject);
        }
    }

    public void Update()
    {
        // Holding the mouse on More or Less moves the fill by 0.5 per unscaled second, so a full
        // circle takes two seconds even while game time is paused. Image.fillAmount stays within 0
        // to 1. With 0.3 liters of room or less, nothing moves.
        if (InputManager.GetButton("LeftMouseButton") && More.IsHightlight && maxFuel > 0.3f)
        {
            FuelCircle.fillAmount += Time.unscaledDeltaTime * 0.5f;
            UpdateText();
        }
        else if (InputManager.GetButton("LeftMouseButton") && Less.IsHightlight && maxFuel > 0.3f)
        {
            FuelCircle.fillAmount -= Time.unscaledDeltaTime * 0.5f;
            UpdateText();
        }

    }

    public override void Back()
    {
        base.Back();
        if (PistolToDetach)
        {
            PistolToDetach.Detach();
            GravityGun.Instance.PickObject(PistolToDetach.gameObject);
        }
    }

    public void UpdateText()
    {
        SaveData data = SaveManager.GetSettingsData();
        // Gallons are shown only when the setting is stored and equals Gallons. Amounts are
        // multiplied by litersToGallons, and the per-unit price is divided by it.
        if (data.HasKey("SETTINGS_UNITS") && data.GetInt("SETTINGS_UNITS") == (int)GameOptionsGUI.UnitSetting.Gallons)
        {
            Liters.text = new LocalizationKey("FUEL_STATION_GALLONS").GetLocalized();
            FuelCount.text = string.Format("{0:0.00}", FuelCircle.fillAmount * maxFuel * GameStateManager.litersToGallons); ;
            FuelCount2.text = string.Format("{0:0.00}", FuelCircle.fillAmount * maxFuel * GameStateManager.litersToGallons); ;
            PricePerLitre.text = new LocalizationKey("FUEL_STATION_PRICE_PRE_GALLON").GetLocalized();
            FuelPrice.text = string.Format("{0:0.00}", GameStateManager.Instance.FuelPrice * 1f/ GameStateManager.litersToGallons);
            Lit.text = "gal";
        }
        else
        {
            Liters.text = new LocalizationKey("FUEL_STATION_LITERS").GetLocalized();
            FuelCount.text = string.Format("{0:0.00}", FuelCircle.fillAmount * maxFuel);;
            FuelCount2.text = string.Format("{0:0.00}", FuelCircle.fillAmount * maxFuel); ;
            PricePerLitre.text = new LocalizationKey("FUEL_STATION_PRICE_PER_LITER").GetLocalized();
            FuelPrice.text = string.Format("{0:0.00}", GameStateManager.Instance.FuelPrice);
            Lit.text = "l";
        }
    }

    /// <summary>
    /// Lets a subclass run ShopGUI.Show without the maxFuel calculation above.
    /// </summary>
    protected void BaseShow()
    {
        base.Show();
    }

}
