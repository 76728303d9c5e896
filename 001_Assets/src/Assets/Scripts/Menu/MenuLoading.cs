/*
 * Loading screen. Show hides the HUD and picks a random background, tip text and sprite series,
 * then starts a coroutine that cycles the series' frames while the page stays open. HideDelay
 * stores an error code and, once subscene streaming has ended and a real-time delay has passed,
 * calls Hide. Hide restores the HUD and then either queues the DigTube toggle panel or reopens the
 * menu with an error popup chosen by that code. In the in-game menu, Awake hides the screen at
 * once if no level load is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using RTLTMPro;

namespace GoldDigger
{
    /// <summary>
    /// Serializable wrapper so that a list of sprite lists can be edited in the Inspector; each
    /// entry holds the frames of one animation.
    /// </summary>
    [System.Serializable]
    public class SpriteSeries
    {
        public List<Sprite> Sprites;
    }
    public class MenuLoading : MenuObject
    {
        public List<string> TipsLoc;
        public List<string> ProTipsLoc;
        public List<Sprite> TipsSprites;
        public List<SpriteSeries> SpriteSeries;
        public Text Tip;
        public Image Background;
        public Image Animation;

        public SpriteSeries MySprites;
        public int CurrentSprite;
        /// <summary>
        /// Set by HideDelay and read by Hide. 1 picks the corrupted-save popup, 2 the wrong-DLC
        /// popup, and any other non-zero value the corrupted-save popup.
        /// </summary>
        private int ErrorCode;

        public override void Awake()
        {
            base.Awake();

            if (MenuManager.IsInstanced() && MenuManager.Instance.InGameMenu)
            {
                if (LevelLoadingManager.IsInstanced())
                {
                    if (!LevelLoadingManager.Instance.IsLoading())
                    {
                        Hide();
                    }
                }
            }
        }

        public override void Hide()
        {
            if (HUD.IsInstanced())
            {
                CanvasGroup grp = HUD.Instance.GetComponent<CanvasGroup>();
                grp.alpha = 1;
            }
            base.Hide();
            // The DigTube panel is queued only when ErrorCode is 0 and the panel singleton exists.
            // Otherwise, if WrongDlcPopup is assigned, the menu is shown again without the map
            // before the popup text keys are picked from ErrorCode.
            if (TogglablePanel.IsInstanced() && ErrorCode == 0)
            {
                TogglablePanel.Instance.ShowTogglablePanelDelayed("TOGGLE_WINDOW_DIGTUBE_HEADER", "TOGGLE_WINDOW_DIGTUBE_BODY", TogglablePanel.WindowType.DigTube, 0.5f);
            }
            else if (MenuManager.Instance.WrongDlcPopup)
            {
                MenuManager.Instance.Show(false);

                if (ErrorCode == 1)
                    MenuManager.Instance.WrongDlcPopup.ShowPopUp("MENU_SAVE_CORRUPTED_BODY", null, null, "MENU_SAVE_CORRUPTED_TITLE");
                else if (ErrorCode == 2)
                    MenuManager.Instance.WrongDlcPopup.ShowPopUp("MENU_WRONG_DLC", null, null, "MENU_WRONG_DLC_TITLE");
                else
                    MenuManager.Instance.WrongDlcPopup.ShowPopUp("MENU_SAVE_CORRUPTED_BODY", null, null, "MENU_SAVE_CORRUPTED_TITLE");
            }
        }

        public override void Show(bool selectFirst)
        {
            // The HUD is dimmed only when this page is active in the hierarchy; base.Show always
            // gets false, so no element is selected first.
            if (HUD.IsInstanced() && gameObject.activeInHierarchy)
            {
                CanvasGroup grp = HUD.Instance.GetComponent<CanvasGroup>();
                grp.alpha = 0;
            }
            base.Show(false);

            // The background index is drawn separately from the tip text index. TipsSprites,
            // SpriteSeries and the chosen tip list must all be non-empty, because Random.Range(0,
            // 0) returns 0 and the indexing below would then fail.
            int TipIndex = Random.Range(0, TipsSprites.Count);
            int SpriteSeriesIndex = Random.Range(0, SpriteSeries.Count);

            // Random.value exceeds 0.45 about 55% of the time, so a pro tip is picked slightly
            // more often than a regular tip.
            if (Random.value > 0.45)
            {
                int ProTipindex = Random.Range(0, ProTipsLoc.Count);
                Tip.text = new LocalizationKey(ProTipsLoc[ProTipindex]).GetLocalized();
            }
            else
            {
                int Tipindex = Random.Range(0, TipsLoc.Count);
                Tip.text = new LocalizationKey(TipsLoc[Tipindex]).GetLocalized();
            }

            Background.sprite = TipsSprites[TipIndex];
            MySprites = this.SpriteSeries[SpriteSeriesIndex];

            // StartCoroutine needs an active object, so an inactive page shows only frame 0.
            // CurrentSprite is reset after the coroutine starts, which works because the coroutine
            // waits 0.04 s before its first increment.
            if (gameObject.activeInHierarchy)
                StartCoroutine(PlayAnim());
            CurrentSprite = 0;
            Animation.sprite = MySprites.Sprites[CurrentSprite];
        }
        /// <summary>
        /// Advances one frame every 0.04 s of real time, about 25 frames per second, and wraps with
        /// modulo: with 8 frames, CurrentSprite runs 0 to 7 and then back to 0. IsOpen is checked
        /// before each wait, so the loop ends on the first check after the page closes.
        /// </summary>
        public IEnumerator PlayAnim()
        {
            while (IsOpen)
            {
                yield return new WaitForSecondsRealtime(0.04f);
                CurrentSprite++;
                CurrentSprite %= MySprites.Sprites.Count;
                Animation.sprite = MySprites.Sprites[CurrentSprite];
            }
        }

        /// <summary>
        /// The error code is stored before the coroutine starts so that Hide reads the value for
        /// this load.
        /// </summary>
        internal void HideDelay(float v, int errorCode = 0)
        {
            ErrorCode = errorCode;
            StartCoroutine(HideDelayC(v));
        }

        IEnumerator HideDelayC(float v)
        {
            // Waits until AreaStreamerBase.IsAnySubsceneLoading returns false, then waits v more
            // seconds of real time, so the delay counts from the end of streaming.
            yield return new WaitWhile(AreaStreamerBase.IsAnySubsceneLoading);
            yield return new WaitForSecondsRealtime(v);
            Hide();
        }
    }
}
