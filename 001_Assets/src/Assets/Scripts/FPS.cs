using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    // The frame-rate counter that the SHOW_FPS option turns on and off (QualitySettingsLoader).
    public class FPS : MonoBehaviour
    {
        public Text FPSText;

        private void Update()
        {
            if (FPSText == null || !FPSText.enabled || Time.unscaledDeltaTime <= 0f)
                return;
            FPSText.text = Mathf.RoundToInt(1f / Time.unscaledDeltaTime) + " FPS";
        }
    }
}
