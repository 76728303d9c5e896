/*
 * A shop screen that marks the money event as shown and, on submit, credits its Money amount to
 * the player's gold, divided by GameStateManager.gram2oz.
 */
using System.Xml.Serialization;
using UnityEngine;
using GoldDigger.TutorialSys;

namespace GoldDigger
{
    [BalanceSheet]
    public class MoneyEventGUI : ShopGUI
    {
        /// <summary>
        /// Points at the most recently awakened instance.
        /// </summary>
        public static MoneyEventGUI MyInstance = null;
        [BalanceSheetPropertyDrawerKey] [XmlIgnore] public string MoneyPropertyDrawerKey;

        [BalanceSheet] public int Money;
        protected override void Awake()
        {
            base.Awake();
            MyInstance = this;
        }
        public override void Show()
        {
            Singleton<GameStateManager>.Instance.MoneyEventShowed = true;
            base.Show();
        }
        public override void Submit()
        {
            Singleton<GameStateManager>.Instance.Gold += Money / GameStateManager.gram2oz;
            base.Submit();
        }
    }
}
