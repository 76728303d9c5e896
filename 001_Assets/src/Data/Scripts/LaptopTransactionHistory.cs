/*
 * Holds laptop orders and the UI row that lets the player choose a delivery depot and then deliver
 * or cancel the order. LaptopTransactionHistory records what was ordered, its total price and
 * mass, its stage and the chosen depot. The depot is stored both as CurrentPlace, an index into
 * LaptopGlobalManager.Depots, and as the PartDepot at that index. TransactionHistoryItem moves
 * that index with wrap-around. Spawn starts one delayed coroutine per ordered unit, each placing a
 * copy of the prefab at a depot slot chosen by GetDepotType, while Discard refunds the total
 * instead. A depot must be set, for example by DefaultPlace, before Spawn runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    [Serializable]
    public class LaptopTransactionHistory {
        public enum RealizationStage {
            AcceptedOrder,
            InProgress,
            Finish,
            Discarded
        }
        
        public string ItemName;
        public int Count;
        public int Price;
        public int Mass;
        public RealizationStage MyRealizationStage;
        public string DeliveryPlace;

        /// <summary>
        /// Builds an entry from explicit values. Unlike the part-based constructor, it sets
        /// DeliveryPlace and leaves SpawnObject null.
        /// </summary>
        public LaptopTransactionHistory(string itemName, int count, int price, int mass, RealizationStage stage, string place) {
            this.ItemName = itemName;
            this.Count = count;
            this.Price = price;
            this.Mass = mass;
            this.MyRealizationStage = stage;
            this.DeliveryPlace = place;
        }

        //Новое
        public GameObject SpawnObject;
        //Тип из лаптопа
        public LaptopRepairParts.BuyableWindowType ItemType;

        //Новое
        public LaptopTransactionHistory(BuyablePart part, int count, LaptopRepairParts.BuyableWindowType itemType) {
            // Price is the order total: a unit price of 250 with count 3 gives 750.
            this.ItemName = part.PartName;
            this.Count = count;
            this.Price = part.Price * count; ;
            // Mass is the prefab's Rigidbody mass times count, rounded: 12.4 × 3 = 37.2 gives 37.
            // With no Rigidbody, it stays 0.
            if (part.PartPrefab.GetComponent<Rigidbody>()) {
                this.Mass = Mathf.RoundToInt(part.PartPrefab.GetComponent<Rigidbody>().mass * count);
            }
            // Orders built from a part start in the InProgress stage.
            this.MyRealizationStage = RealizationStage.InProgress;
            this.SpawnObject = part.PartPrefab;
            this.ItemType = itemType;
        }

        //Depots
        public PartDepot CurrentDepot;
        /// <summary>
        /// Index of CurrentDepot in LaptopGlobalManager.Depots. The place methods keep the index
        /// and the depot in step.
        /// </summary>
        public int CurrentPlace;
    }


    [Serializable]
    public class TransactionHistoryItem {
        public LaptopTransactionHistory MyHistory;
        public GameObject MyGameObject;

        //Определить на кнопки для каждого айтема
        public Button PrevButton;
        public Button NextButton;
        public Button AcceptButton;
        public Button DiscardButton;
        public Text PlaceName;

        public DepotPlace.DepotType DepotType;

        public TransactionHistoryItem() {

        }
        //Функции для кнопок
        public void NextPlace() {
            // Wraps forward: with 3 depots, place 2 becomes 3, and the modulo turns that into 0.
            MyHistory.CurrentPlace++;
            MyHistory.CurrentPlace = MyHistory.CurrentPlace % LaptopGlobalManager.Instance.Depots.Count;
            MyHistory.CurrentDepot = LaptopGlobalManager.Instance.Depots[MyHistory.CurrentPlace];
            if(PlaceName) {
                PlaceName.text = MyHistory.CurrentDepot.Name;
            }
        }

        public void PrevPlace() {
            // Wraps backward: place 0 becomes -1 and is reset to the last index, which is 2 with 3
            // depots.
            MyHistory.CurrentPlace--;
            if(MyHistory.CurrentPlace < 0) {
                MyHistory.CurrentPlace = LaptopGlobalManager.Instance.Depots.Count-1;
            }
            MyHistory.CurrentDepot = LaptopGlobalManager.Instance.Depots[MyHistory.CurrentPlace];
            if (PlaceName) {
                PlaceName.text = MyHistory.CurrentDepot.Name;
            }
        }

        public void DefaultPlace() {
            // Picks depot 0 only when no depot is set, so an earlier choice is kept. Depots must
            // not be empty.
            if(MyHistory.CurrentDepot == null) {
                MyHistory.CurrentPlace = 0;
                MyHistory.CurrentDepot = LaptopGlobalManager.Instance.Depots[MyHistory.CurrentPlace];
            }
            if (PlaceName) {
                PlaceName.text = MyHistory.CurrentDepot.Name;
            }
        }

        public void Spawn() {
            AcceptButton.gameObject.SetActive(false);
            DiscardButton.gameObject.SetActive(false);
            for (int i = 0; i < MyHistory.Count; i++) {
                // TransactionHistoryItem is not a MonoBehaviour, so the coroutines run on
                // LaptopGlobalManager. Unit i appears after i seconds, for example at 0, 1 and 2
                // for three units.
                LaptopGlobalManager.Instance.StartCoroutine(SpawnDelayed(i*1));
            }
            // The stage and delivery place are set at once, before any unit has appeared.
            MyHistory.MyRealizationStage = LaptopTransactionHistory.RealizationStage.Finish;
            MyHistory.DeliveryPlace = MyHistory.CurrentDepot.Name;
        }

        public void Discard() {
            // Returns the order's total price to the player's cash.
            GameStateManager.Instance.Cash += MyHistory.Price;
            AcceptButton.gameObject.SetActive(false);
            DiscardButton.gameObject.SetActive(false);
            PrevButton.gameObject.SetActive(false);
            NextButton.gameObject.SetActive(false);
            MyHistory.MyRealizationStage = LaptopTransactionHistory.RealizationStage.Discarded;
        }

        //Вспомогательные
        private IEnumerator SpawnDelayed(float delay) {
            yield return new WaitForSeconds(delay);
            // The depot is read when the delay ends, not when Spawn was called.
            DepotPlace place = MyHistory.CurrentDepot.PartDepots.GetFirstPlace(GetDepotType(),false);
            var obj = GameObject.Instantiate(MyHistory.SpawnObject, place.transform.position, place.transform.rotation);
            // Parenting to the slot first makes the prefab's SpawnOffset and SpawnOffsetRotation
            // apply in the slot's local space. Unparenting afterwards keeps that world pose.
            obj.transform.SetParent(place.transform);
            obj.transform.localPosition = MyHistory.SpawnObject.GetComponent<SellableObject>().SpawnOffset;
            obj.transform.localRotation = MyHistory.SpawnObject.GetComponent<SellableObject>().SpawnOffsetRotation;
            obj.transform.SetParent(null);
        }

        public DepotPlace.DepotType GetDepotType() {
            switch (MyHistory.ItemType) {
                case LaptopRepairParts.BuyableWindowType.Machine:
                    // Machines whose prefab name contains WashplantObjectsToBuy go to Washplant
                    // slots, and other machines go to AllMachines. Every other item type is sized
                    // below.
                    if(MyHistory.SpawnObject.name.IndexOf("WashplantObjectsToBuy") != -1) {
                        return DepotPlace.DepotType.Washplant;
                    } else {
                        return DepotPlace.DepotType.AllMachines;
                    }
            }

            // The bounds start as a zero-size box at the prefab's position and grow to cover every
            // MeshRenderer, so the prefab's origin is always inside.
            var bounds = new Bounds(MyHistory.SpawnObject.transform.position, Vector3.zero);
            MeshRenderer[] renderers = MyHistory.SpawnObject.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer r in renderers) bounds.Encapsulate(r.bounds);
            // The length of the half-size decides the slot type. A 1×1×1 box has extents of 0.5
            // each, a magnitude of about 0.87, so it gets AllItems. A 2×1×1 box gives about 1.22,
            // so it gets BigItems.
            if (bounds.extents.magnitude < 1.05f) {
                return DepotPlace.DepotType.AllItems;
            } else {
                return DepotPlace.DepotType.BigItems;
            }
        }
    }
}
