/*
 * Builds the laptop's list of part notifications. Each time the window is shown, every
 * CheckAndRepair in the scene that passes the ShowOnlyDestroyed filter and is not under a
 * WorkTable gets a NotificationItem and a button under ContentTransform. A NotificationItem pairs
 * the part with the first NotificationItemPattern in LaptopGlobalManager.NotificationPatterns
 * whose RepairType matches; that pattern supplies the icon and the text. Clicking a button passes
 * that item's index in Notifications to ShowNotification, which fills the PartInfo panel. Hide and
 * every rebuild destroy the old buttons and empty Notifications first, so button indices match the
 * current list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger {
    [System.Serializable]
    public class NotificationItem {
        public GameObject MyButtonInLaptop;

        private CheckAndRepair _MyCheckAndRepair;
        public CheckAndRepair MyCheckAndRepair {  get { return _MyCheckAndRepair;  } }

        public NotificationItemPattern MyPattern;

        public NotificationItem(CheckAndRepair check) {
            SetCheckAndRepair(check);
        }


        /// <summary>
        /// Takes the first pattern whose RepairType equals the part's. If none matches, MyPattern
        /// keeps what it held before, which is null for a new item. Needs
        /// LaptopGlobalManager.Instance to exist.
        /// </summary>
        private void FindPattern() {
            foreach(NotificationItemPattern pattern in LaptopGlobalManager.Instance.NotificationPatterns) {
                if (_MyCheckAndRepair.MyRepairType == pattern.RepairType) {
                    MyPattern = pattern; break;
                }
            }
        }

        /// <summary>
        /// Stores the part first, because FindPattern reads its repair type.
        /// </summary>
        public void SetCheckAndRepair(CheckAndRepair checkAndRepair) {
            _MyCheckAndRepair = checkAndRepair;
            FindPattern();
        }
    }

    [System.Serializable]
    public class NotificationItemPattern {
        public string PartName;
        public string PartDescriptionColumn1;
        public string PartDescriptionColumn2;
        public CheckAndRepair.RepairType RepairType;
        public Sprite Icon;
        public Sprite Model3D;
    }

    public class LaptopNotification : LaptopWindow {

        //Определяет по какому типу идет фильтровка; в том числе и по Облезанию
        public List<NotificationItem> Notifications;
        //Родительский объект для всех кнопок
        public Transform ContentTransform;
        //Префаб кнопки
        public GameObject NotificationButtonPrefab;

        //Если билдим, то когда облезла деталь или на облезании
        //В случае с лабой - всегда т.к. чиним гвозди
        public bool ShowOnlyDestroyed;

        [Header("Part Info")]
        public GameObject PartInfo;
        public Text Header;
        public Text Column1Text;
        public Text Column2Text;
        public Text UseText;
        public Text CostText;
        public Image Model3D;

        /// <summary>
        /// Shows the window once on Awake, so the list is built as soon as the window exists.
        /// </summary>
        public override void Awake() {
            base.Awake();
            Show();
        }

        /// <summary>
        /// Rebuilds the buttons before the base class shows the window, so the list reflects the
        /// parts' current state.
        /// </summary>
        public override void Show() {
            CreateNotifications();
            base.Show();
        }

        public override void Hide() {
            base.Hide();
            // The update expression i--, i++ leaves i at 0. Each pass therefore destroys and
            // removes the head entry until the list is empty.
            for (int i = 0; i < Notifications.Count; i--, i++) {
                Destroy(Notifications[i].MyButtonInLaptop.gameObject);
                Notifications.RemoveAt(i);
            }
            // Also closes the detail panel, so the next open does not show an old part.
            PartInfo.SetActive(false);
        }

        private void CreateNotifications() {
            // Uses the same head-removal loop as Hide to clear the previous build before adding
            // new entries.
            for (int i = 0; i < Notifications.Count; i--, i++) {
                Destroy(Notifications[i].MyButtonInLaptop.gameObject);
                Notifications.RemoveAt(i);
            }

            // FindObjectsOfType returns only active objects, so inactive parts never get a button.
            List<CheckAndRepair> NotDestroyedOrClose = new List<CheckAndRepair>(FindObjectsOfType<CheckAndRepair>());

            foreach (CheckAndRepair cr in NotDestroyedOrClose) {
                // A part passes when it is near destruction or destroyed. With ShowOnlyDestroyed
                // false, every part passes.
                if (cr.IsCloseToDestruction || cr.IsDestroyed || !ShowOnlyDestroyed) {
                    // Parts that sit under a WorkTable are left out.
                    if (cr.GetComponentInParent<WorkTable>() == null) {
                        NotificationItem NI = new NotificationItem(cr);
                        Notifications.Add(NI);
                        //Создаем кнопку
                        NI.MyButtonInLaptop = Instantiate(NotificationButtonPrefab);
                        //Родитель
                        NI.MyButtonInLaptop.transform.SetParent(ContentTransform);
                        //Слушатель расписать до поиска нэйм
                        int _currentIndex = Notifications.Count; 
                        // Count is read right after Add, so Count-1 is this item's index. The
                        // first item added makes Count 1, and its button calls
                        // ShowNotification(0). The local copy keeps each delegate bound to its own
                        // value.
                        NI.MyButtonInLaptop.GetComponent<Button>().onClick.AddListener(delegate { ShowNotification(_currentIndex-1); });
                        //Берём иконку
                        NI.MyButtonInLaptop.GetComponent<Button>().targetGraphic.GetComponent<Image>().sprite = NI.MyPattern.Icon;
                        //Пишем имя
                        NI.MyButtonInLaptop.GetComponentInChildren<Text>(true).text = NI.MyCheckAndRepair.gameObject.name;
                        NI.MyButtonInLaptop.gameObject.name = NI.MyCheckAndRepair.gameObject.name; //Имя объекта

                        //Выравниваем кнопки вертикально
                        NI.MyButtonInLaptop.transform.localScale = Vector3.one;
                        // SetParent kept the world transform, so local scale, position and
                        // rotation are reset to make the button follow its parent's frame.
                        NI.MyButtonInLaptop.transform.localPosition = Vector3.zero;
                        NI.MyButtonInLaptop.transform.localRotation = Quaternion.identity;
                    }
                }
            }
        }

        public void ShowNotification(int whichNotification) {
            
            PartInfo.SetActive(true);
            // whichNotification is an index into Notifications as built by the last
            // CreateNotifications.
            NotificationItem NI = Notifications[whichNotification];
            Header.text = NI.MyPattern.PartName;
            Column1Text.text = NI.MyPattern.PartDescriptionColumn1;
            Column2Text.text = NI.MyPattern.PartDescriptionColumn2;
            // Durability is capped at 1 before scaling. For example, 0.456 shows 46%, and anything
            // at or above 1 shows 100%. The char '%' is appended as text.
            UseText.text = Mathf.RoundToInt((Mathf.Min(NI.MyCheckAndRepair.Durability, 1f)) * 100).ToString() + '%';
            Model3D.sprite = NI.MyPattern.Model3D;
        }

    }
}
