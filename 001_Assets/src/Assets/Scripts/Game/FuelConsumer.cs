/*
 * Pumps fuel, frame by frame, from the station whose pistol sits in MyFuelHolder into
 * MyFuelStation. Start hooks FuelAttach and FuelDetach to the holder's events. FuelAttach raises
 * both flags and takes OtherFuelStation from the held object, and FuelDetach clears them and stops
 * the source station. While both flags are set, Update moves TankingSpeed times deltaTime per
 * frame, updates the HUD bar, and drops the filling flag with a hint once the target is full or
 * the source runs short. _isfueling is then mirrored onto OtherFuelStation.IsFueling to start or
 * stop that station's playback.
 */
using UnityEngine;

namespace GoldDigger
{
    public class FuelConsumer : MonoBehaviour
    {
        private Holder FuelPistolHolder;
        public Holder MyFuelHolder;

        public FuelStationController MyFuelStation;
        public FuelStationController OtherFuelStation;

        /// <summary>
        /// _isFuelAttached follows the holder. _isFuelFilling is cleared when a fill ends, so a new
        /// attach is needed to pump again. _isfueling records whether fuel moved on the last
        /// transfer frame.
        /// </summary>
        private bool _isFuelAttached;
        private bool _isFuelFilling;
        private bool _isfueling;

        private void Start()
        {
            if (MyFuelHolder)
            {
                MyFuelHolder.OnAttach += FuelAttach;
                MyFuelHolder.OnDetach += FuelDetach;
            }
        }

        private void Update()
        {
            if (_isFuelAttached && _isFuelFilling)
            {
                // The pistol component is read from the source station's object. While its ShowGUI
                // is true nothing moves and no flag changes, so pumping resumes by itself once it
                // turns false.
                if (OtherFuelStation.GetComponent<FuelPistolHoldable>() &&
                    !OtherFuelStation.GetComponent<FuelPistolHoldable>().ShowGUI)
                {
                    var tankingSpeed = OtherFuelStation.GetComponent<FuelPistolHoldable>().TankingSpeed;

                    // Example: TankingSpeed 10 at deltaTime 0.02 moves 0.2 per frame, so a source
                    // holding 0.2 or less takes the empty branch below.
                    if (OtherFuelStation.GetCurrentCapacity > tankingSpeed * Time.deltaTime &&
                        MyFuelStation.CurrentCapacity < MyFuelStation.MaxCapacity)
                    {
                        OtherFuelStation.CurrentCapacity -= tankingSpeed * Time.deltaTime;
                        MyFuelStation.CurrentCapacity += tankingSpeed * Time.deltaTime;
                        // Clamping keeps both capacities within 0..MaxCapacity; a target at 99.9
                        // of 100 ends at 100 rather than 100.1.
                        OtherFuelStation.CurrentCapacity =
                            Mathf.Clamp(OtherFuelStation.CurrentCapacity, 0, OtherFuelStation.MaxCapacity);
                        MyFuelStation.CurrentCapacity =
                            Mathf.Clamp(MyFuelStation.CurrentCapacity, 0, MyFuelStation.MaxCapacity);

                        Singleton<HUD>.Instance.SetFuelProgress(MyFuelStation.CurrentCapacity /
                                                                MyFuelStation.MaxCapacity);
                        _isfueling = true;
                    }
                    else if (OtherFuelStation.GetCurrentCapacity > tankingSpeed * Time.deltaTime)
                    {
                        // Clearing _isFuelFilling makes this hint and the jerry can mission event
                        // fire once per attach instead of every frame.
                        _isFuelFilling = false;
                        _isfueling = false;
                        Singleton<HUD>.Instance.ShowHint("FUEL_FULL", 5f, string.Empty);
                        if (MyFuelStation.GetComponent<Holdable>() && MyFuelStation.GetComponent<Holdable>().Type == Holder.HolderType.JerryCan)
                        {
                            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FillUpJerryCan);
                        }
                    }
                    else
                    {
                        _isFuelFilling = false;
                        _isfueling = false;
                        Singleton<HUD>.Instance.ShowHint("FUELTANK_EMPTY", 5f, string.Empty);
                    }
                }
            }

            // IsFueling is written only when it differs, so StartPlay and StopPlay run on
            // transitions and not every frame.
            if (_isFuelAttached && OtherFuelStation && _isfueling != OtherFuelStation.IsFueling)
            {
                OtherFuelStation.IsFueling = _isfueling;
                if (_isfueling)
                {
                    OtherFuelStation.StartPlay();
                }
                else
                {
                    OtherFuelStation.StopPlay();
                }
            }
        }

        private void FuelDetach()
        {
            _isFuelAttached = false;
            _isFuelFilling = false;
            if (OtherFuelStation)
            {
                OtherFuelStation.IsFueling = false;
                OtherFuelStation.StopPlay();
            }

            OtherFuelStation = null;
        }

        private void FuelAttach()
        {
            _isFuelAttached = true;
            _isFuelFilling = true;
            // The held object is expected to carry a FuelStationController, because the next line
            // dereferences the result.
            OtherFuelStation = MyFuelHolder.ObjectInHolder.GetComponent<FuelStationController>();
            // Attaching the pistol back to its own station only shows a hint; both flags are still
            // set.
            if (OtherFuelStation.gameObject == MyFuelStation.gameObject)
            {
                Singleton<HUD>.Instance.ShowHint("FUELTANK_PISTOL_CONNECT_TO_FILL_FUELTANK", 5f, string.Empty);
            }
        }
    }
}
