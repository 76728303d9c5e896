/*
 * Builds the delivery list in the laptop from LaptopGlobalManager's transaction history. Each
 * entry becomes a spawned row prefab with labels and Accept, Discard, NextPlace and PrevPlace
 * buttons, tracked in MyItems. Show and Hide both tear the rows down first, and Show then rebuilds
 * them. Accept and Discard change the entry's realization stage and call Show again, so the list
 * always reflects the new stages. Finished or discarded entries keep their row but lose all four
 * buttons.
 */
namespace GoldDigger {
    using System.Collections.Generic;
    using UnityEngine.UI;
    using UnityEngine;
    using UnityEngine.EventSystems;
    public class LaptopDelivery : LaptopWindow {
        public Color TwinColor;
        public Color NotTwinColor;
        public GameObject TransactionPrefab;
        public Transform Content;
        /// <summary>
        /// Rows currently on screen. CleanUp destroys their GameObjects and empties the list.
        /// </summary>
        List<TransactionHistoryItem> MyItems = new List<TransactionHistoryItem>();
        public override void Show() {
            base.Show();
            // Clearing before generating keeps rows from piling up when Show runs again after
            // Accept or Discard.
            CleanUp();
            GenerateDeliveryHistory();
        }

        public override void Hide() {
            CleanUp();
            base.Hide();

        }

        public void CleanUp() {
            // The i++ and i-- cancel in the same step, so the index stays at 0. Each pass destroys
            // and removes the first entry until the list is empty.
            for(int i = 0; i < MyItems.Count; i++, i-- ) {
                Destroy(MyItems[i].MyGameObject);
                MyItems.RemoveAt(i);
            }
        }

        public void GenerateDeliveryHistory() {
            // This is the global history list itself, so stage changes made in Accept and Discard
            // persist across rebuilds.
            List<LaptopTransactionHistory> hist = LaptopGlobalManager.Instance.LaptopTransactionsHistory;

            foreach (LaptopTransactionHistory his in hist) {
                TransactionHistoryItem item = new TransactionHistoryItem();
                item.MyHistory = his;
                item.MyGameObject = (GameObject)GameObject.Instantiate(TransactionPrefab);
                Transform Obj = item.MyGameObject.transform;
                Obj.SetParent(Content);
                // Resets local position, scale and rotation after parenting, so the row sits where
                // the Content layout places it.
                Obj.localPosition = Vector3.zero;
                Obj.localScale = Vector3.one;
                Obj.localRotation = Quaternion.identity;

                // Passing true includes inactive children, so labels are filled even when their
                // objects are hidden.
                List<Text> Texts = new List<Text>(item.MyGameObject.GetComponentsInChildren<Text>(true));
                foreach (Text text in Texts) {
                    switch (text.gameObject.name) {
                        case "NumText":
                            // MyItems.Count is read before this item is added, so rows are
                            // numbered from 0.
                            text.text = MyItems.Count.ToString();
                            break;
                        case "NameText":
                            text.text = item.MyHistory.ItemName;
                            break;
                        case "CountText":
                            text.text = item.MyHistory.Count.ToString();
                            break;
                        case "PriceText":
                            text.text = item.MyHistory.Price.ToString();
                            break;
                        case "ProgressText":
                            text.text = item.MyHistory.MyRealizationStage.ToString();
                            break;
                        case "PlaceText":
                            text.text = item.MyHistory.DeliveryPlace;
                            // Keeps a reference to the place label on the item.
                            item.PlaceName = text;
                            break;
                    }
                 }
            
                // Unlike the Text lookup, this call skips inactive buttons, so a button that
                // starts inactive in the prefab is never wired.
                foreach(Button button in item.MyGameObject.GetComponentsInChildren<Button>()) {
                    switch(button.gameObject.name) {
                        case "Accept":
                            item.AcceptButton = button;
                            // Each loop pass declares a fresh item, so every closure acts on its
                            // own row.
                            item.AcceptButton.onClick.AddListener(() => {
                                Accept(item);
                            });
                            break;
                        case "Discard":
                            item.DiscardButton = button;
                            item.DiscardButton.onClick.AddListener(() => {
                                Discard(item);
                            });
                            break;
                        case "NextPlace":
                            item.NextButton = button;
                            item.NextButton.onClick.AddListener(() => {
                                NextPlace(item);
                            });
                            break;
                        case "PrevPlace":
                            item.PrevButton = button;
                            item.PrevButton.onClick.AddListener(() => {
                                PrevPlace(item);
                            });
                            break;
                    }

                }

                // For Finish or Discarded entries, all four buttons are hidden. This relies on the
                // row having active buttons named Accept, Discard, NextPlace and PrevPlace,
                // because the fields used here are set only in the switch above.
                if (item.MyHistory.MyRealizationStage == LaptopTransactionHistory.RealizationStage.Finish ||
                    item.MyHistory.MyRealizationStage == LaptopTransactionHistory.RealizationStage.Discarded) {

                    item.AcceptButton.gameObject.SetActive(false);
                    item.DiscardButton.gameObject.SetActive(false);
                    item.NextButton.gameObject.SetActive(false);
                    item.PrevButton.gameObject.SetActive(false);
                }    
                item.DefaultPlace();
                MyItems.Add(item);
                }
            
            }

        public void Accept(TransactionHistoryItem item) {
            // Completion happens only when the current depot returns a free place for the item's
            // depot type. When the lookup returns null, the click does nothing.
            DepotPlace place = item.MyHistory.CurrentDepot.PartDepots.GetFirstPlace(item.GetDepotType(), false);
            if (place != null) {
                item.MyHistory.MyRealizationStage = LaptopTransactionHistory.RealizationStage.Finish;
                item.Spawn();
                // Rebuilding the list redraws the stage label and hides the buttons of the
                // finished entry.
                Show();
            }
        }

        public void Discard(TransactionHistoryItem item) {
            // Discard has no place check, so it always succeeds and rebuilds the list.
            item.MyHistory.MyRealizationStage = LaptopTransactionHistory.RealizationStage.Discarded;
            item.Discard();
            Show();
        }
        
        /// <summary>
        /// Both place handlers just forward to the row item and leave the list as it is.
        /// </summary>
        public void NextPlace(TransactionHistoryItem item) {
            item.NextPlace();
        }
        public void PrevPlace(TransactionHistoryItem item) {
            item.PrevPlace();
        }
        }
    }
