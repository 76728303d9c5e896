/*
 * Base panel for shops and similar menus. Show blocks the pause menu, activates the panel and
 * starts ShowBlur. ShowBlur pauses the game under the "ShopGUI" key and fades the CanvasGroup in,
 * blurring the camera and fading the HUD out. Back runs HideBlur, which mirrors it. Subclasses
 * override Show, Submit and the blur coroutines, and can hook OnShow, OnShowed, OnClose and
 * OnClosed, which fire before and after each fade.
 */
using UnityEngine;
using UnityEngine.Assertions.Must;
using UnityEngine.UI;
using System.Collections;
using GoldDigger;
using System.Collections.Generic;
using static GoldDigger.MenuObject;
using UnityStandardAssets.ImageEffects;

public class ShopGUI : MonoBehaviour
{
	public bool IsShowed;
	public System.Action OnShowed;
	public System.Action OnClosed;
	public System.Action OnShow;
	public System.Action OnClose;
	public bool InLaptop;

	public List<TextInMenu> TextsInMenu;

	protected Blur Blur;
	protected GameObject MyGUI;
	protected CanvasGroup MyCanvasGroup;

	/// <summary>
	/// Guards Init so the child, the camera blur and the canvas group are looked up only once.
	/// </summary>
	private bool IsInit;

	public float ShowSpeed = 2f;

	protected virtual void Awake() {
		Init();

		foreach (var text in TextsInMenu) {
			if (text.TextObject != null) {
				Singleton<LocaleManager>.Instance.LoadText(text.TextObject, text.LocaleKey);
			}
		}
		
		// Panels start inactive until Show is called.
		gameObject.SetActive(false);
	}

	public void Init() {
		if (!IsInit) {
			// The first child is the visible content that ShowBlur activates.
			MyGUI = transform.GetChild(0).gameObject;
			Blur = Camera.main.gameObject.GetComponent<Blur>();
			MyCanvasGroup = GetComponent<CanvasGroup>();
			if (MyCanvasGroup) {
				MyCanvasGroup.alpha = 0f;
				MyCanvasGroup.interactable = false;
				MyCanvasGroup.blocksRaycasts = false;
				MyCanvasGroup.gameObject.SetActive(false);
			}

			IsInit = true;
		}
	}

	public virtual void Show() {
		// Ignored while the panel is already shown or while the pause manager reports the
		// "MenuManager" key as paused.
		if (!IsShowed && !Singleton<PauseManager>.Instance.IsPaused("MenuManager")) {
			InputManager.SetPauseMenuBlocked(true, "Sklep");

			if (MyCanvasGroup) {
				MyCanvasGroup.blocksRaycasts = true;
			}

			InputManager.EnableMap("UI", false, false);
			gameObject.SetActive(true);
			MyCanvasGroup.gameObject.SetActive(true);
			StartCoroutine(ShowBlur());
			OnSelect();
		}
	}

	public virtual void Submit() {
		Back();
	}

	public virtual void Back() {
		if (IsShowed) {
			StartCoroutine(HideBlur());
		}
	}

	public virtual void OnSelect() {
		
	}

	public virtual IEnumerator ShowBlur() {
		yield return null;
		if (OnShow != null) {
			OnShow();
		}
		MyGUI.SetActive(true);
		// IsShowed only becomes true here, a frame after Show, so Back does nothing until then.
		IsShowed = true;
		var time = MyCanvasGroup.alpha;
		if (!InLaptop) {
			Blur.enabled = true;
		}

		yield return new WaitForEndOfFrame();
		Singleton<PauseManager>.Instance.SetGamePaused(true, "ShopGUI");
		InputManager.SetPauseMenuBlocked(true, "Sklep");
		while (MyCanvasGroup.alpha < 1f) {
			yield return new WaitForEndOfFrame();
			// Unscaled time keeps the fade running while the game is paused; with ShowSpeed 2 the
			// fade takes about half a second.
			MyCanvasGroup.alpha += Time.unscaledDeltaTime * ShowSpeed;
			// Under a UseLaptop the blur and HUD fade are skipped; at alpha 0.5 the blur uses 5
			// iterations and the HUD alpha is 0.5.
			if (!GetComponentInParent<UseLaptop>()) {
				
				Blur.iterations = Mathf.RoundToInt(MyCanvasGroup.alpha * 10);

				if (HUD.IsInstanced()) {
					Singleton<HUD>.Instance.GetComponent<CanvasGroup>().alpha = 1f - MyCanvasGroup.alpha;
				}
			}
		}

		MyCanvasGroup.interactable = true;
		Singleton<CursorManager>.Instance.SetCursorMenu(true);
		
		if (OnShowed != null) {
			OnShowed();
		}
		
	}

	public virtual IEnumerator HideBlur() {
		if (OnClose != null) {
			OnClose();
		}

		yield return null;
		var time = MyCanvasGroup.alpha;
		yield return new WaitForEndOfFrame();
		Singleton<PauseManager>.Instance.SetGamePaused(false, "ShopGUI");
		InputManager.SetPauseMenuBlocked(false, "Sklep");
		while (MyCanvasGroup.alpha > 0f) {
			yield return new WaitForEndOfFrame();
			MyCanvasGroup.alpha -= Time.unscaledDeltaTime * ShowSpeed;
			if (!GetComponentInParent<UseLaptop>()) {
				Blur.iterations = Mathf.RoundToInt(MyCanvasGroup.alpha * 10);

				if ( HUD.IsInstanced()) {
					Singleton<HUD>.Instance.GetComponent<CanvasGroup>().alpha = 1f - MyCanvasGroup.alpha;
				}
			}
		}

		MyCanvasGroup.interactable = false;
		MyCanvasGroup.blocksRaycasts = false;
		Blur.enabled = false;
		// The cursor and player input state are restored only when the panel is not under a
		// UseLaptop.
		if (!GetComponentInParent<UseLaptop>()) {


			Singleton<CursorManager>.Instance.SetCursorMenu(false);
			InputManager.UpdatePlayerState();
		}
		IsShowed = false;
		gameObject.SetActive(false);
		MyCanvasGroup.gameObject.SetActive(false);
		
		if (OnClosed != null) {
			OnClosed();
		}
	}
}
