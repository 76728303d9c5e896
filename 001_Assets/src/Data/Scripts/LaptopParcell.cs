/*
 * Shows the lots from LaptopGlobalManager.LotList as a scrollable list and handles buying and
 * renting them. Enabling the window builds one row per lot, stacked by row height, with the lot's
 * localized name and an image button that reports the lot index to OnLotClick. OnLotClick stores
 * that index in _selectedLot and shows either the price or an owner label. BuyLot and RentLot act
 * on the stored index and then call OnLotClick again to refresh the label. When no
 * GameStateManager exists, buying only sets the ownership flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger {
    public class LaptopParcell : LaptopWindow {

        public RectTransform LotContent;
        public Scrollbar LotScrollbar;
        public GameObject MenuLotPrefab;
        /// <summary>
        /// Index into LotList of the last clicked lot. It is 0 until a lot is clicked.
        /// </summary>
        private int _selectedLot;

        //Текст с информацией о цене за участок
        public Text LotPrice;
        //Описание Участка
        public Text LotDescription;

        //Кнопки покупки и аренды участка
        public Button BuyButton;
        public Button RentButton;

        /// <summary>
        /// Runs every time the window is enabled and builds the rows again.
        /// </summary>
        private void OnEnable() {
            CreateLotList();
        }

        private void CreateLotList() {
            // The prefab's height (sizeDelta.y) is the row step. With 5 lots of height 80, the
            // content becomes 400 tall.
            float myWidth = MenuLotPrefab.GetComponent<RectTransform>().sizeDelta.y;
            int lotCount = LaptopGlobalManager.Instance.LotList.Count;
            Vector2 sizeDelta = LotContent.sizeDelta; 
            sizeDelta.y = lotCount * myWidth;
            LotContent.sizeDelta = sizeDelta;
            int wid = 0;
            Button[] bList = new Button[lotCount];

            foreach (LotDescriptor desc in LaptopGlobalManager.Instance.LotList) {
                GameObject go = Instantiate(MenuLotPrefab);
                go.SetActive(true);
                ButtonSelected bs = go.GetComponentInChildren<ButtonSelected>();
                // Buttons are collected so that LaptopManager can set up navigation between them
                // after the loop.
                bList[wid] = go.GetComponentInChildren<Button>();
                if (bs) {
                    // Passes the row's index, the lot count and the scrollbar to ButtonSelected.
                    bs.id = wid; bs.count = lotCount; bs.myScroll = LotScrollbar;
                }
                RectTransform rt = go.GetComponent<RectTransform>();
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position.
                rt.SetParent(LotContent, false);
                // The size is saved before the top edge is moved and written back afterwards.
                // Changing offsetMax on its own would also change the row's size.
                sizeDelta = rt.sizeDelta;
                Vector2 offsetMax = rt.offsetMax;
                // Each row's top edge sits wid rows down. For example, the third row (wid 2) with
                // height 80 gets offsetMax.y = -160.
                offsetMax.y = -wid * myWidth;
                rt.offsetMax = offsetMax;
                rt.sizeDelta = sizeDelta;
                Transform nameText = rt.Find("ParcellName");
                if (nameText) {
                    nameText.GetComponent<Text>().text = new LocalizationKey(desc.LotName).GetLocalized();
                }
                Transform image = rt.Find("ParcellImage");
                if (image) {
                    Button imageButton = image.GetComponent<Button>();
                    if (imageButton) {
                        // Copies wid so each lambda keeps its own index. Capturing wid itself
                        // would give every listener the value left after the loop.
                        int currentwid = wid;
                        imageButton.onClick.AddListener(() => OnLotClick(currentwid));
                    }
                }
                wid += 1;
            }
            LaptopManager.PrepareNavigationForButtons(bList);
        }

        public void OnLotClick(int i) {
            //Ставим запоминает выбранный лот
            _selectedLot = i;
            // Ownership is refreshed from GameStateManager when one is present. Otherwise the
            // stored flag is used.
            if (GameStateManager.IsInstanced()) {
                LaptopGlobalManager.Instance.LotList[i].IsOwner = GameStateManager.Instance.CheckOwner(LaptopGlobalManager.Instance.LotList[i].TerrainObjectName);
            }
            
            // Unowned lots show the localized price label followed by, for example, ": 3000$".
            // Owned lots show the owner label.
            if (!LaptopGlobalManager.Instance.LotList[i].IsOwner) {
                //Показываем цену
                LotPrice.text = new LocalizationKey("UI_PRICE").GetLocalizedAppend(": " + LaptopGlobalManager.Instance.LotList[i].Price + "$");
            } else {
                //Показываем owner
                LotPrice.text = new LocalizationKey("UI_OWNER").GetLocalized();
            }
        }

        public void BuyLot() {
            //Проверка сцены на наличие GameStateManager
            if (GameStateManager.IsInstanced()) {
                // A lot owned outright is not bought again. A rented lot also counts as owned, but
                // it can still be bought.
                if (LaptopGlobalManager.Instance.LotList[_selectedLot].IsOwner && !LaptopGlobalManager.Instance.LotList[_selectedLot].IsRented) {
                    return;
                }
                // Example: Cash 5000 and Price 3000 leave 2000 and mark the lot owned. With Cash
                // 2000, only the hint is shown.
                if (GameStateManager.Instance.Cash >= LaptopGlobalManager.Instance.LotList[_selectedLot].Price) {
                    GameStateManager.Instance.Cash -= LaptopGlobalManager.Instance.LotList[_selectedLot].Price;
                    LaptopGlobalManager.Instance.LotList[_selectedLot].IsOwner = true;
                    // BuyLot passes true to SetOwner, while RentLot passes false; this flag is
                    // what separates the two calls.
                    GameStateManager.Instance.SetOwner(LaptopGlobalManager.Instance.LotList[_selectedLot], true);
                    MissionManager.Instance.OnGameplayEvent(GameplayEvent.BuyTerrain);
                    // Redraws the price or owner label for the lot just bought.
                    OnLotClick(_selectedLot);
                } else {
                    HUD.Instance.ShowHint("LAPTOP_NOT_ENOUGH_CASH");
                }
            } else {
                // Without a GameStateManager, the lot is marked owned at no cost.
                LaptopGlobalManager.Instance.LotList[_selectedLot].IsOwner = true;
                OnLotClick(_selectedLot);
            }
        }

        public void RentLot() {
            // Renting also sets IsOwner, then records the lot with false as the SetOwner flag.
            LaptopGlobalManager.Instance.LotList[_selectedLot].IsOwner = true;
            GameStateManager.Instance.SetOwner(LaptopGlobalManager.Instance.LotList[_selectedLot], false);
            MissionManager.Instance.OnGameplayEvent(GameplayEvent.RentTerrain);
            OnLotClick(_selectedLot);
        }
    }
}
