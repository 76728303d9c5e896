/*
 * Describes one land lot for sale or rent: its terrains, display texts and map image,
 * balance-sheet prices, and rent settings. Ownership is not stored here. Reading IsOwner asks the
 * GoldTerrainDigger on the first terrain, and setting it goes through GameStateManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using SaveSystem;

namespace GoldDigger
{
    [System.Serializable]
    [BalanceSheet]
    public class LotDescriptor
    {
        /// <summary>
        /// Terrains needs at least one entry, because an empty list throws when indexed. A missing
        /// first object or a missing digger reads as false.
        /// </summary>
        public bool IsOwner
        {
            get
            {
                if (Terrains[0] && Terrains[0].GetComponent<GoldTerrainDigger>() != null)
                    return Terrains[0].GetComponent<GoldTerrainDigger>().IsOwner;
                return false;
            }

            set { Singleton<GameStateManager>.Instance.SetOwner(this, value); }
        }

        public string LotName;
        public List<GameObject> Terrains;
        public string TerrainObjectName;

        [BalanceSheetPropertyDrawerKey]
        [XmlIgnore]
        public string PricePropertyDrawerKey;

        /// <summary>
        /// Price, ProvisionOfRent and RentPrice can be tuned on the balance sheet. Each
        /// PropertyDrawerKey string next to them is left out of XML.
        /// </summary>
        [BalanceSheet] public int Price;

        public Sprite MapImage;
        public int LotArea;
        public string ExpectedAmountOfGold;
        public string DirtnessOfTheParcel;
        public string WaterSource;

        public string Owner;

        [BalanceSheetPropertyDrawerKey] [XmlIgnore]
        public string ProvisionOfRentPropertyDrawerKey;

        [BalanceSheet] public float ProvisionOfRent = 0.05f;

        public string Story;

        [BalanceSheetPropertyDrawerKey]
        [XmlIgnore]
        public string RentPricePropertyDrawerKey;

        [BalanceSheet] public int RentPrice = 1000;

        public int Rent;

        public bool IsRented;
        public int RentOptions;

        public int TransportPlace = 1;
    }
}
