/*
 * Asset holding map settings: icon prefab, mask size, zoom speed and limits, gold grid colours,
 * and normal and destroyed sprites per machine type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoldDigger {
    [CreateAssetMenu]
    public class MapIconsMap : ScriptableObject {
        [System.Serializable]
        public class MachineMapIcons {
            public MachineType type;
            public Sprite normalImage;
            public Sprite destroyedImage;
        }
        public GameObject mapIconsPrefab;
        public Vector2 maskRectDims;
        public float zoomSpeed = 1f;
        public float minZoom = 0.65f;
        public float maxZoom = 3f;
        public float detailsZoom = 0.8f;
        public Color[] GoldMapGrillColors;

        public List<MachineMapIcons> _machineIcons;

        public MachineMapIcons GetValue(MachineType type) {
            // Returns the first entry with a matching type, or null when the type has none.
            return _machineIcons.FirstOrDefault(x => x.type == type);
        }
    }
}
