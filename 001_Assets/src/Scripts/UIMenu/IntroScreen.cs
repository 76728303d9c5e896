/*
 * Intro overlay that shows a localized press-any-key prompt with a pulsing alpha. It deactivates
 * itself on any key press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GoldDigger
{
	public class IntroScreen : MonoBehaviour 
	{
        public Text PressKey;

		public IntroScreen()
		{

		}

        public void Awake()
        {
            PressKey.text = new LocalizationKey("PRESS_ANY_KEY").GetLocalized();
        }

        public void Update()
		{
            if (Input.anyKey)
			{
				gameObject.SetActive(false);
            }
            // Alpha runs 0→1→0 every 1.5 seconds of real time, so it keeps pulsing when time is
            // scaled.
            PressKey.color = new Color(PressKey.color.r, PressKey.color.g, PressKey.color.b, Mathf.PingPong(Time.realtimeSinceStartup * 2.0f * 0.6666667f, 1f));
		}
	}
}
