using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    // The water volume inside the big panning bowl (PanningSystem). It is filled from the river
    // or a hose (FullWater) and tells the gold pan's PanningWater whether it is dipped in water.
    public class WaterInPan : MonoBehaviour
    {
        // Seconds of inflow left; while water runs in (> 0) the pan is under the stream.
        public float IsUnderWater;
        public bool WaterIsEnabled;

        private readonly List<PanningWater> _waters = new List<PanningWater>();

        public bool IsInPan
        {
            get { return _waters.Count > 0; }
        }

        public void FullWater(float seconds)
        {
            IsUnderWater = Mathf.Max(IsUnderWater, seconds);
            if (WaterIsEnabled)
                return;
            WaterIsEnabled = true;
            foreach (PanningWater water in _waters)
                water.waterenabled = true;
            Raise(GameplayEvent.WaterInPanningSystem);
        }

        public void StopWater()
        {
            IsUnderWater = 0f;
        }

        private void Update()
        {
            if (IsUnderWater > 0f)
                IsUnderWater = Mathf.Max(0f, IsUnderWater - Time.deltaTime);
        }

        private void OnTriggerEnter(Collider other)
        {
            PanningWater water = other.GetComponent<PanningWater>();
            if (water == null || _waters.Contains(water))
                return;
            _waters.Add(water);
            water._MyWaterInPan = this;
            water.waterenabled = WaterIsEnabled;
            if (WaterIsEnabled)
                Raise(GameplayEvent.WaterInPan);
        }

        private void OnTriggerExit(Collider other)
        {
            PanningWater water = other.GetComponent<PanningWater>();
            if (water == null || !_waters.Remove(water))
                return;
            water.waterenabled = false;
            if (WaterIsEnabled)
                Raise(GameplayEvent.WaterOutOfPan);
        }

        private void Raise(GameplayEvent gameplayEvent)
        {
            MissionManager missions = Singleton<MissionManager>.Instance;
            if (missions != null)
                missions.OnGameplayEvent(gameplayEvent, gameObject);
        }
    }
}
