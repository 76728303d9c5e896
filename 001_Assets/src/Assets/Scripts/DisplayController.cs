/*
 * Mirrors MyMachineController onto dashboard UI each frame: rpm fill, handbrake icon, speed, gear,
 * pressure, fuel and battery sliders, and up to three named machine parameters. Start labels the
 * sliders, groups the parameter texts into arrays that Update indexes, and hides the display.
 * SetActive shows or hides the main display together with the optional operator display. Every
 * method does nothing while the controller is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DisplayController : Controller {

    public GameObject Display;
    public GameObject OperatorDisplay;
    public Text GearText;
    public Text VelocityText;
    public Image RpmImage;
    public Image HandbrakeImage;
    public Image PressureBar;
    public Slider FuelSlider;
    public Slider BatterySlider;
    public Slider PressureSlider;
    public Text MachineParameter1;
    public Text MachineParameter2;
    public Text MachineParameter3;
    public Text MachineValue1;
    public Text MachineValue2;
    public Text MachineValue3;

    private Text[] MachineParameters;
    private Text[] MachineValues;
    private float AlertTimer;
    private float AlertFrequency = 0.1f;

    public override void Start() {
        if (!Enabled) return;

        // Update reads these arrays, so Start must have run first. Slots holding a null Text are
        // skipped later.
        MachineParameters = new Text[] { MachineParameter1, MachineParameter2, MachineParameter3 };
        MachineValues = new Text[] { MachineValue1, MachineValue2, MachineValue3 };

        if (FuelSlider != null)
            FuelSlider.GetComponentInChildren<Text>().text = new LocalizationKey("HUD_SLIDER_FUEL").GetLocalizedUpper();
        if (BatterySlider != null)
            BatterySlider.GetComponentInChildren<Text>().text = new LocalizationKey("HUD_SLIDER_BATTERY").GetLocalizedUpper();
        if (PressureSlider != null)
            PressureSlider.GetComponentInChildren<Text>().text = new LocalizationKey("HUD_SLIDER_PRESSURE").GetLocalizedUpper();
        // The display stays hidden until SetActive(true) is called.
        SetActive(false);
    }

    public override void Update() {
        if (!Enabled) return;

        // Utils.Tween is given the current fill, the target EngineChargePct and a frame-scaled
        // rate of deltaTime * 2.
        RpmImage.fillAmount = Utils.Tween(RpmImage.fillAmount, MyMachineController.EngineChargePct, Time.deltaTime * 2f);
        HandbrakeImage.enabled = MyMachineController.HandbrakeOn;
        // The "00.0" format pads to two integer digits with one decimal, so 7.04 shows as "07.0".
        VelocityText.text = string.Format("{0:00.0}", MyMachineController.GetVelocity());
        // Gear 0 reads "N". A negative gear such as -1 first becomes "1", then gets the "R" prefix
        // below, giving "R1".
        GearText.text = (MyMachineController.Gear == 0 ? "N" : Mathf.Abs(MyMachineController.Gear) + string.Empty);
        if (MyMachineController.Gear < 0) GearText.text = "R" + GearText.text;

        if (PressureSlider != null) {
            PressureSlider.value = MyMachineController.Pressure.GetPressurePct();
            // While overloaded, the bar toggles visibility each time more than 0.1 s has
            // accumulated, which makes it blink. Otherwise it is forced back on, so it never stays
            // hidden after a blink.
            if (MyMachineController.Pressure.IsOverloaded()) {
                AlertTimer += Time.deltaTime;
                if (AlertTimer > AlertFrequency) {
                    PressureBar.enabled = !PressureBar.enabled;
                    AlertTimer = 0f;
                }
            } else PressureBar.enabled = true;
        }

        // When the fuel or battery subsystem is disabled, its slider keeps its last value.
        if (FuelSlider != null && MyMachineController.Fuel.Enabled)
            FuelSlider.value = MyMachineController.Fuel.GetTankPct();

        if (BatterySlider != null && MyMachineController.Battery.Enabled)
            BatterySlider.value = MyMachineController.Battery.GetChargePct();

        var dp = MyMachineController.GetDisplayParameters();
        if (dp != null) {
            // The count comes from the parameter source. The text arrays hold three slots, one per
            // name and value pair.
            int MaxParameterDisplay = dp.GetNumberOfParameters();
            for (int i=0;i<MaxParameterDisplay;i++) {
                if (MachineParameters[i] != null) MachineParameters[i].text = dp.Parameters[i].Name;
                if (MachineValues[i] != null) MachineValues[i].text = dp.Parameters[i].Value;
            }
        }

    }

    public void SetActive(bool on) {
        if (!Enabled) return;
        Display.SetActive(on);
        // The operator display is optional and follows the main display when assigned.
        if (OperatorDisplay != null) OperatorDisplay.SetActive(on);
    }
}
