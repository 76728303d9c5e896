/*
 * Drives one save/load slot menu, where IsLoad picks the mode. Show calls LoadFromData, which
 * reads the slots from SaveManager, sorts them newest first, builds one button per slot and chains
 * their navigation. Each button's click, highlight and double-click are wired back to Select,
 * OnHighlight and SaveLoadToOldSlot. The slot list, screenshots and descriptions are parallel
 * arrays indexed by SelectedID. Cheats are blocked between Show and Hide.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using Rewired;

namespace GoldDigger {
    public class MainMenuSave : MenuObject {
        /// <summary>
        /// In load mode the new-slot row is hidden and a QuickSave slot stays in the list.
        /// Otherwise the menu saves.
        /// </summary>
        public bool IsLoad = false;
        public Text NewSlotText;
        public Image ScreenshotImage;
        public Button SaveEntryTemplate;
        public Button SaveEntryTemplatePair;
        public Selectable BackBtn;
        public Selectable Save;
        public Selectable Delete;
        public Selectable NewSlot;
        public Transform Content;
        
        [Header("Description")]
        public CanvasRenderer DescriptionCanvas;

        public Text SaveName;
        public Text Time;
        public Text GameTime;
        public Text Gold;
        public Text Money;
        public Text Parcels;

        public MenuPopUpGraphics PopUp;

        /// <summary>
        /// _screenshots and _descriptions share their index with _slotsData and are rebuilt on
        /// every LoadFromData. An entry stays null when its slot has no screenshot file or no
        /// description.
        /// </summary>
        private Sprite[] _screenshots;
        private SmallDescription[] _descriptions;
        private LocalizationKey ParcelOwned;
        private LocalizationKey ParcelRent;
        private List<Button> SaveEntries = new List<Button>();
        private int _lastShowedEntry = -1;
        private string _smallDateFormat;

        private List<SaveSystem.SaveManager.SlotsData> _slotsData = new List<SaveSystem.SaveManager.SlotsData>();
        /// <summary>
        /// -1 means the new-slot row and 0 or more index _slotsData. The start value -2 matches
        /// neither, so delete and load ignore the request.
        /// </summary>
        private int SelectedID = -2;
        public MenuObject LoadingScreen;

        private BoldTextButton NewSlotBold;

        public MainMenuSave() {
        }
        public override void Awake() {
            base.Awake();
            ParcelOwned = new LocalizationKey("UI_OWNED");
            ParcelRent = new LocalizationKey("UI_RENT");

            // A UI culture name containing "US" gives month/day. Anything else gives day.month.
            // LoadFromData uses this for entries saved earlier in the current year.
            CultureInfo ci = CultureInfo.InstalledUICulture;
            if (ci.ToString().Contains("US")) {
                _smallDateFormat = "MM/dd";
            } else {
                _smallDateFormat = "dd.MM";
            }
            if (NewSlot) {
                NewSlotBold = NewSlot.GetComponent<BoldTextButton>();
            }
        }
        public override void Start() {
            base.Start();
            IsOpen = gameObject.activeInHierarchy;
        }
        public override void Show(bool selectFirst = false) {
            base.Show(selectFirst);
            LoadFromData();
            // Assigning rather than adding replaces any handler set earlier on the shared delete
            // popup, so confirmations reach this menu.
            MenuManager.Instance.DeletePopUp.OnHidePopUp = this.OnDeletePopup;

            if (CheatManager.IsInstanced()) {
                CheatManager.Instance.BlockCheats = true;
            }
        }
        public void ShowDeletePopup() {
            if (SelectedID >= 0 && SelectedID < _slotsData.Count) {
                MenuManager.Instance.DeletePopUp.ShowPopUp();
            }
        }
        public void ShowLoadOrSavePopup() {
            if (IsLoad) {
                MenuManager.Instance.LoadPopup.ShowPopUp();
            } else {
                MenuManager.Instance.SavePopup.ShowPopUp();
            }
        }

        void OnDeletePopup(bool exit) {
            // A true argument means the popup was confirmed, which deletes the slot under
            // SelectedID.
            if (exit) {
                DeleteSlot();
            }
        }
        public override void Hide() {
            base.Hide();
            if (CheatManager.IsInstanced()) {
                CheatManager.Instance.BlockCheats = false;
            }
        }
        public override void Back(bool escape = false) {
            base.Back(escape);
        }
        public void SaveToNewSlot() {
            // -1 saves under the typed name and a valid index overwrites that slot. Any other
            // value leaves the current slot unchanged, but QuickSave still runs.
            if (SelectedID == -1) {    //New Save
                SaveSystem.SaveManager.SetCurrentSlot(NewSlotText.text);
            } else if (SelectedID >= 0 && SelectedID < _slotsData.Count) {
                SaveSystem.SaveManager.SetCurrentSlot(_slotsData[SelectedID].SlotName);
            }
            SaveSystem.CheckPointManagerBase.Instance.QuickSave();
            Back();
            MenuManager.Instance.Close();
        }
        public void LoadFromSlot() {
            if (SelectedID >= 0 && SelectedID < _slotsData.Count) {
                SaveLoadToOldSlot(_slotsData[SelectedID].SlotName);
            }
        }
        public void DeleteSlot() {
            if (SelectedID >= 0 && SelectedID < _slotsData.Count) {
                // OnDelete rebuilds the list whatever error code comes back.
                SaveSystem.SaveManager.DeleteSlot(_slotsData[SelectedID].SlotName, this.OnDelete);
            }
        }
        void OnDelete(SaveSystem.SaveManager.ERRORS err) {
            LoadFromData();
        }
        void SaveLoadToOldSlot(string name) {
            if (IsLoad) {
                SaveSystem.SaveManager.SetCurrentSlot(name);

                SaveSystem.CheckPointManagerBase chkPointManager = SaveSystem.CheckPointManagerBase.Instance;
                // The load path needs the checkpoint manager instance to be a CheckpointManager,
                // because RequestLoad is only reached through that type.
                CheckpointManager cm = chkPointManager as CheckpointManager;
                cm.RequestLoad();
            } else {
                SaveSystem.SaveManager.SetCurrentSlot(name);
                SaveSystem.CheckPointManagerBase.Instance.QuickSave();
            }
            // Inside the game the menus just close. From the main menu the loading screen is
            // shown, the Walk input map is enabled and the menu cursor is turned off.
            if (MenuManager.Instance.InGameMenu) {
                Back();
                MenuManager.Instance.Close();
            } else {
                if (!LoadingScreen.IsOpen) {
                    LoadingScreen.Show(false);
                }

                InputManager.EnableMap("Walk");
                CursorManager.Instance.SetCursorMenu(false);
            }
        }
        public void Select(int selected) {
            // With a keyboard, activating an entry only marks it. Repeating the same index does
            // nothing.
            if (InputManager.IsKeyboard()) {
                if (SelectedID == selected) {
                    return;
                }
                SelectedID = selected;
                // Only the entry whose index equals selected is bolded, so -1 unbolds every list
                // entry and bolds only the new-slot row.
                for (int i = 0; i < SaveEntries.Count; i++) {
                    var btb = SaveEntries[i].GetComponent<BoldTextButton>();
                    btb.SetSelected(i == selected);
                }
                if (!IsLoad && NewSlotBold) {
                    NewSlotBold.SetSelected(selected == -1);
                }
            } else {
                //double click mode
                SaveLoadToOldSlot(_slotsData[selected].SlotName);
            }
        }
        public void LoadFromData() {
            // An inactive menu skips the rebuild. Show calls this after base.Show, so it runs once
            // the menu is visible.
            if (!isActiveAndEnabled) {
                return;
            }
            if (IsLoad && NewSlot) {
                NewSlot.gameObject.SetActive(false);
            }

            if (SaveEntries != null) {
                // Old entry objects are destroyed before the slot list is read again, so no stale
                // buttons remain.
                foreach (var item in SaveEntries) {
                    if (item) {
                        Destroy(item.gameObject);
                    }
                }
            }
            _slotsData = SaveSystem.SaveManager.ListSlots();
            if (_slotsData == null || _slotsData.Count == 0) {
                DescriptionCanvas.gameObject.SetActive(false);
                return;
            }

            // Negating DateTime.Compare sorts by creation time, newest first.
            _slotsData.Sort((SaveSystem.SaveManager.SlotsData x, SaveSystem.SaveManager.SlotsData y) => {
                return -DateTime.Compare(x.CreationTime, y.CreationTime);
            });

            // Only the first, newest slot is checked. A QuickSave that isn't the most recent save
            // stays in the save list.
            if (!IsLoad && _slotsData[0].SlotName == "QuickSave") {
                _slotsData.RemoveAt(0);
            }
            if (_slotsData.Count == 0) {
                DescriptionCanvas.gameObject.SetActive(false);
                return;
            }

            int count = _slotsData.Count;
            // id starts at 1 and even ids use SaveEntryTemplate, so the first row uses
            // SaveEntryTemplatePair and the two alternate. After the loop id is count + 1, which
            // sizes the content.
            int id = 1;
            SaveEntries.Clear();

            _screenshots = new Sprite[_slotsData.Count];
            _descriptions = new SmallDescription[_slotsData.Count];
            for (int i = 0; i < count; i++) {
                GameObject sle = Instantiate((id % 2 == 0 ? SaveEntryTemplate : SaveEntryTemplatePair).gameObject);
                Button b = sle.GetComponent<Button>();
                BoldTextButton btb = sle.GetComponent<BoldTextButton>();
                sle.SetActive(true);
                sle.transform.SetParent(Content, true);
                sle.transform.localScale = Vector3.one;
                SaveEntries.Add(b);
                MyLabels myLabels = sle.GetComponent<MyLabels>();
                // seli and newstring are fresh per iteration, so each lambda keeps its own slot
                // rather than the final loop value.
                int seli = i;
                myLabels.Name.text = _slotsData[i].SlotName;
                myLabels.ID.text = string.Format("{0}.", i + 1);
                // A save from another year shows a short date. One from an earlier day this year
                // shows _smallDateFormat: saved on day 40, now day 41, it shows day.month or
                // month/day. A day difference of zero or less shows the time.
                if (DateTime.Now.Year != _slotsData[i].CreationTime.Year) {
                    myLabels.Time.text = _slotsData[i].CreationTime.ToShortDateString();
                } else {
                    if (DateTime.Now.DayOfYear - _slotsData[i].CreationTime.DayOfYear > 0) {
                        myLabels.Time.text = _slotsData[i].CreationTime.ToString(_smallDateFormat);

                    } else {
                        myLabels.Time.text = _slotsData[i].CreationTime.ToShortTimeString();
                    }
                }

                string newstring = _slotsData[i].SlotName;
                // The screenshot is read from <save path>/<slot>/Screenshot.jpg. Without it the
                // array entry stays null and highlighting keeps the previous sprite.
                if (File.Exists(SaveSystem.SaveManager.GetSavePath() + "/" + newstring + "/Screenshot.jpg")) {
                    _screenshots[i] = IMG2Sprite.LoadNewSprite(SaveSystem.SaveManager.GetSavePath() + "/" + newstring + "/Screenshot.jpg", 100.0f, SpriteMeshType.Tight);
                }
                b.onClick.AddListener(() => {
                    Select(seli);
                });
                btb.OnHighlight += OnHighlight;
                // Double-click acts on the captured slot name directly, without going through
                // SelectedID.
                btb.OnDoubleClick += btb => {
                    SaveLoadToOldSlot(newstring);
                };
                // A null result makes OnHighlight show dashes and hide the description panel.
                _descriptions[i] = SaveSystem.SaveManager.Load<SmallDescription>("SmallDescription.txt", newstring);

                id++;
            }

            // The vertical chain runs NewSlot (save mode only), then the entries top to bottom,
            // then BackBtn. A single entry takes the else branch, because it is both first and
            // last.
            if (SaveEntries.Count > 1) {
                for (int i = 0; i < SaveEntries.Count; i++) {
                    Navigation nav = SaveEntries[i].navigation;

                    if (i == 0) {
                        if (!IsLoad) { nav.selectOnUp = NewSlot; }

                        nav.selectOnDown = SaveEntries[i + 1];
                    } else if (i == SaveEntries.Count - 1) {
                        nav.selectOnUp = SaveEntries[i - 1];
                        nav.selectOnDown = BackBtn;
                    } else {
                        nav.selectOnUp = SaveEntries[i - 1];
                        nav.selectOnDown = SaveEntries[i + 1];
                    }

                    SaveEntries[i].navigation = nav;
                }
            } else {
                Navigation nav = SaveEntries[0].navigation;
                nav.selectOnDown = BackBtn;
                if (!IsLoad) {
                    nav.selectOnUp = NewSlot;
                }
                SaveEntries[0].navigation = nav;
            }

            // Back and Save lead up to the last entry and NewSlot leads down to the first, which
            // closes the loop with the entry chain.
            Navigation backBtnNav = BackBtn.navigation;
            backBtnNav.selectOnUp = SaveEntries[SaveEntries.Count - 1];
            BackBtn.navigation = backBtnNav;
            if (Save) {
                Navigation saveNav = Save.navigation;
                saveNav.selectOnUp = SaveEntries[SaveEntries.Count - 1];
                Save.navigation = saveNav;
            }
            if (NewSlot) {
                Navigation newSlotNav = NewSlot.navigation;
                newSlotNav.selectOnDown = SaveEntries[0];
                NewSlot.navigation = newSlotNav;
            }
            // Suggests the next default name from slots containing "New Save" or "NewSave", using
            // only the first run of digits in each. NewSave3 and New Save 7 give 7, so the field
            // shows NewSave8. A matching name without digits gives 0, so NewSave1. With no match
            // the field is left as is.
            if (!IsLoad && NewSlotText) {
                var newSlot = NewSlotText.GetComponent<InputField>();
                int bestId = -1;
                foreach (var item in _slotsData) {
                    if (item.SlotName.Contains("New Save") || item.SlotName.Contains("NewSave")) {
                        bestId = Mathf.Max(bestId, 0);
                        string match = Regex.Match(item.SlotName, @"\d+").Value;
                        int rID;

                        if (!string.IsNullOrEmpty(match) && Int32.TryParse(match, out rID)) {
                            if (rID > bestId) {
                                bestId = rID;
                            }
                        }
                    }
                }

                if (bestId >= 0) {
                    newSlot.text = "NewSave" + (bestId + 1).ToString();
                }
            }

            Vector2 t = Content.GetComponent<RectTransform>().sizeDelta;
            // Each entry is given 114 units of height, so 5 entries make the content 570 tall. The
            // scroll area is then reinitialised to the new size.
            t.y = (id - 1) * 114f;
            Content.GetComponent<RectTransform>().sizeDelta = t;

            GetComponentInChildren<MenuScrollAreaScrollManage>().ReInit();
            OnSelect();
        }

        void OnHighlight(BoldTextButton sender) {
            // Slots are found by the label's name text. Every slot with that name updates the
            // panel, and the last match wins.
            var labels = sender.GetComponent<MyLabels>();
            string name = labels.Name.text;
            for (int i = 0; i < _slotsData.Count; i++) {
                if (_slotsData[i].SlotName == name) {
                    if (_screenshots[i]) {
                        ScreenshotImage.sprite = _screenshots[i];
                    }
                    ScreenshotImage.preserveAspect = true;
                    ScreenshotImage.color = Color.white;

                    var desc = _descriptions[i];
                    if (desc != null) {
                        if (DescriptionCanvas) {
                            DescriptionCanvas.gameObject.SetActive(true);
                        }
                        SaveName.text = string.Format("{0}. {1}", i + 1, name);
                        Time.text = _slotsData[i].CreationTime.ToString();
                        GameTime.text = desc.DayCount.ToString();
                        // Oz is truncated toward zero, not rounded, before display.
                        Gold.text = ((int)(desc.Oz)).ToString();
                        Money.text = desc.Cash.ToString();
                        Parcels.text = string.Format(@"{0} {1} {2} {3}", desc.Rented, ParcelRent.GetLocalized(), desc.Owned, ParcelOwned.GetLocalized());
                    } else {
                        if (DescriptionCanvas) {
                            DescriptionCanvas.gameObject.SetActive(false);
                        }
                        SaveName.text = "-";
                        Time.text = "-";
                        GameTime.text = "-";
                        Gold.text = "-";
                        Money.text = "-";
                        Parcels.text = "-";
                    }
                }
            }
        }
    }
}
