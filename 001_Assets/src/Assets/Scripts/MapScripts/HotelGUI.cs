/*
 * Hotel panel that moves the game to the next season. Show chooses which season offer is visible.
 * Submit closes the panel, stores season 2 and starts loading a new season with the serialized
 * statistics.
 */
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    public class HotelGUI : ShopGUI
    {
        public GameObject Season2;
        public GameObject Season3;

        public override void Show() {
            base.Show();
            // Season 1 shows the Season2 object; any other season shows Season3.
            if (Singleton<GameStateManager>.Instance.Season == 1) {
                Season2.gameObject.SetActive(true);
                Season3.gameObject.SetActive(false);
            }
            else {
                Season2.gameObject.SetActive(false);
                Season3.gameObject.SetActive(true);
            }
        }

        public override void Submit()
        {
            base.Submit();
            Singleton<GameStateManager>.Instance.Season = 2;
            var _tmp = Singleton<GameStatistics>.Instance.Serialize();
            StartCoroutine(Singleton<LevelLoadingManager>.Instance.NewSeason("Build_Stream_Main", 0.25f, "Town", _tmp));
        }

        /// <summary>
        /// Closes without changing seasons.
        /// </summary>
        public void SubmitSeason3() {
            base.Submit();
        }
    }
}
