/*
 * Temporary message panel. Show hides DisableObject and displays the prompt, which closes itself
 * after five seconds of real time or on any key press. Hide restores DisableObject and raises
 * OnHide.
 */
using System.Collections;
using UnityEngine;

namespace GoldDigger
{
    public class PromptGUI : MonoBehaviour
    {
        public GameObject DisableObject;
        public System.Action OnHide;

        public virtual void Awake() {
            gameObject.SetActive(false);
        }

        public virtual void Show() {
            DisableObject.SetActive(false);
            gameObject.SetActive(true);
            StartCoroutine(HidePrompt());
        }

        public virtual void Update() {
            if (Input.anyKey) {
                // Stops the timer so Hide does not run a second time.
                StopAllCoroutines();
                Hide();
            }
        }

        public virtual IEnumerator HidePrompt() {
            // A realtime wait is unaffected by Time.timeScale.
            yield return new WaitForSecondsRealtime(5f);
            Hide();
        }

        public virtual void Hide() {
            DisableObject.SetActive(true);
            gameObject.SetActive(false);
            if (OnHide != null) {
                OnHide();
            }
        }
    }
}
