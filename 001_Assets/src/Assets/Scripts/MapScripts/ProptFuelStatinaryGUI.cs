/*
 * Prompt variant tied to a shop. It shows and times out like PromptGUI and still closes on any key
 * through the inherited Update. Its Hide also closes ShopToHide and does not raise OnHide.
 */
using System.Collections;
using UnityEngine;

namespace GoldDigger
{


    public class ProptFuelStatinaryGUI : PromptGUI
    {
        public ShopGUI ShopToHide;

        public override void Awake() {
            gameObject.SetActive(false);
        }

        public override void Show() {
            DisableObject.SetActive(false);
            gameObject.SetActive(true);
            StartCoroutine(HidePrompt());
        }

        public override IEnumerator HidePrompt() {
            yield return new WaitForSecondsRealtime(5f);
            Hide();
        }

        public override void Hide() {
            DisableObject.SetActive(true);
            gameObject.SetActive(false);
            ShopToHide.Back();
        }
    }
}
