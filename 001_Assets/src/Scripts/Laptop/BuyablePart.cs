/*
 * Holds the data for one item sold through the laptop, and pairs a named delivery point with its
 * Depot component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger {
    [Serializable]
    public class BuyablePart {
        public string PartName;
        public string PartDescription;
        public string PartTechData;
        public int Price;
        public GameObject PartPrefab;
        public Sprite SmallImage;
        public Sprite BigImage;
    }

    [Serializable]
    public class PartDepot {
        public string Name;
        public Depot PartDepots;
    }
}
