/*
 * Models a machine battery whose charge is the ratio CurrLifetime / MaxLifetime of the attached
 * BatteryRepair part. Update recomputes Voltage each frame, from the starter state, the engine
 * state and EngineChargePct. It also raises a low-battery hint. The query methods report presence,
 * readiness and charge, and return fixed defaults when the controller is disabled.
 */
using UnityEngine;
using GoldDigger;

[System.Serializable]
public class BatteryController : Controller {

    public CheckAndRepair BatteryRepair;

    public bool StarterWorking = false;
    private float _StarterTime = 0f;
    public float LowBatteryWarningPct = 0.2f;

    public float ChargeSpeed = 1f;
    public float LightsDischargeSpeed = 0.2f;
    public float StarterDischargeSpeed = 20f;
    public float Voltage = 12f;

    internal float lastPctLifetime = 1f;

    public override void Update() {
        if (!Enabled) return;

        // The hint fires only on the frame the ratio crosses down through the threshold while the
        // engine runs, because lastPctLifetime still holds the previous frame's ratio. With the
        // threshold at 0.2, going from 0.21 to 0.19 shows it once.
        if (MyMachineController.IsEngineStarted && BatteryRepair != null && BatteryRepair.CurrLifetime / BatteryRepair.MaxLifetime <= LowBatteryWarningPct && lastPctLifetime > LowBatteryWarningPct)
            HUD.Instance.ShowHint("HINT_BATTERY_LOW", 5f, string.Empty);

        lastPctLifetime = BatteryRepair.CurrLifetime / BatteryRepair.MaxLifetime;

        if (StarterWorking) {
            _StarterTime += Time.deltaTime;
            // While cranking, PingPong swings between 0 and 0.2. A full battery therefore gives
            // Lerp(5, 12, 1 down to 0.8), a voltage oscillating between 12 and 10.6.
            Voltage = Mathf.Lerp(5f, 12f, (BatteryRepair.CurrLifetime / BatteryRepair.MaxLifetime) - Mathf.PingPong(_StarterTime * 2f, 0.2f));
        } else {
            // Lerp clamps t at 1, so a full battery with engine charge added still reads 14.4
            // running or 13.5 stopped.
            Voltage = Mathf.Lerp(8f, MyMachineController.IsEngineStarted ? 14.4f : 13.5f, (BatteryRepair.CurrLifetime / BatteryRepair.MaxLifetime) + (MyMachineController.EngineChargePct * 0.6f));
        }
    }

    public bool HasBattery() {
        // When disabled, the battery counts as present, ready and full, so it never blocks the
        // machine.
        if (!Enabled) return true;
        return BatteryRepair.GetComponent<RepairHoldable>().IsAttached();
    }

    public bool IsBatteryDown() {
        if (!Enabled) return false;
        return (!BatteryRepair.GetComponent<RepairHoldable>().IsAttached() || BatteryRepair.IsDestroyed);
    }

    public bool IsBatteryReady() {
        if (!Enabled) return true;
        return (BatteryRepair.GetComponent<RepairHoldable>().IsAttached() && !BatteryRepair.IsDestroyed);
    }

    public float GetChargePct() {
        if (!Enabled) return 1f;
        return BatteryRepair.CurrLifetime / BatteryRepair.MaxLifetime;
    }

}
