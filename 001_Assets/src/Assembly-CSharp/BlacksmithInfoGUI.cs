using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    /// <summary>
    /// Called BlacksmithInfoGUI. Menu where player can find output for the smitch.
    /// </summary>
    public class BlacksmithInfoGUI : TabWindowGUI
    {
        /// <summary>
        /// Text that displays the amount of melted gold.
        /// </summary>
        public Text SumOfMeltedGold;

        /// <summary>
        /// Show Blacksmith Info GUI.
        /// </summary>
        public override void Show()
        {
            base.Show();

            // The stored total is converted with gram2oz and always labelled oz, whatever
            // SETTINGS_UNITS says.
            SumOfMeltedGold.text = string.Format("{0:0.00}", Singleton<GameStateManager>.Instance.SumOfMeltedGold * GameStateManager.gram2oz) + "oz";
        }
    }
}
