/*
 * Drives a one-item purchase panel. It fills the name, price and description labels from the
 * selected SellableObject and lets the player step a quantity up and down. On Submit it passes
 * that quantity to the CashRegisterGUI cart and goes back. SetObject sets the item that Show, the
 * count buttons and the labels read. Opening runs ShowBlur, which pauses the game and ramps a blur
 * in, and HideBlur undoes those steps. DLC ownership and season then decide which of three panels
 * is visible.
 */
using System.Collections;
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;

public class BuyItemGUI : ShopGUI
{
	/// <summary>
	/// Quantity chosen in this panel; Show resets it to 0 and the clamps below keep it between 0
	/// and CountToBuy.
	/// </summary>
	public int count = 1;

	public Text Name;

	public Text Price;

	public Text Count;

	public Text CountInBox;

	public Text TotalCost;

	public Text ShopCartNum;

	public Text Description;

	public Text Name2;

	public Text Price2;

	public Text Name3;

	public Text Price3;

	public Text TrailerStorageSlotsText;

	public SellableObject MySell;

	public CashRegisterGUI Cash;

	public Button Plus;

	public Button Minus;

	public Button Buy;

	/// <summary>
	/// Capacity reported by Cash.GetPlaceCount for the current item, read again on each Show; it
	/// caps count.
	/// </summary>
	public int CountToBuy = 0;

	public PreBuyItemGUI PreBuyGUI;

	public GameObject DLC;

	public GameObject NotDLC;

	public GameObject SeasonProblem;

	public override void Show()
	{
		if ((bool)Cash)
		{
			ShopCartNum.text = Cash.GetItemsCountInCart().ToString();
		}
		// Each opening starts from zero, so Buy stays disabled until the count is raised.
		count = 0;
		if ((bool)MySell)
		{
			Name.text = new LocalizationKey(MySell.MyDescriptor.ItemName).GetLocalized();
			Price.text = MySell.MyDescriptor.Price.ToString();
			if ((bool)Name2)
			{
				Name2.text = new LocalizationKey(MySell.MyDescriptor.ItemName).GetLocalized();
				Price2.text = MySell.MyDescriptor.Price.ToString();
				Name3.text = new LocalizationKey(MySell.MyDescriptor.ItemName).GetLocalized();
				Price3.text = MySell.MyDescriptor.Price.ToString();
			}
		}
		if ((bool)Cash)
		{
			CountToBuy = Cash.GetPlaceCount(MySell);
			// Registers the item with quantity 0 so the cart has a key for it; UpdateTexts only
			// fills CountInBox when that key exists.
			if (!Cash.ObjectsToBuy.ContainsKey(MySell))
			{
				Cash.AddObjects(MySell, 0);
			}
		}
		// Only a Show while hidden starts the fade-in; calling Show on an open panel just
		// refreshes the texts.
		if (!base.IsShowed)
		{
			MyCanvasGroup.blocksRaycasts = true;
			base.gameObject.SetActive(value: true);
			StartCoroutine(ShowBlur());
			OnSelect();
		}
		if (MySell.IsTrailer() && (bool)TrailerStorageSlotsText)
		{
			TrailerStorageSlotsText.text = new LocalizationKey("BUY_GUI_TRAILER_SLOTS").GetLocalized();
		}
		else if ((bool)TrailerStorageSlotsText)
		{
			TrailerStorageSlotsText.text = new LocalizationKey("BUY_GUI_STORAGE_SLOTS").GetLocalized();
		}
		if ((bool)Description)
		{
			Description.text = new LocalizationKey(MySell.MyDescriptor.ItemDescription).GetLocalized();
		}
		UpdateTexts();
		if (!MySell || !DLC || !NotDLC)
		{
			return;
		}
		// DLC is checked before season, so an item locked by both shows only the DLC panel.
		if (!MySell.IsAvailableDLC())
		{
			DLC.gameObject.SetActive(value: true);
			NotDLC.gameObject.SetActive(value: false);
			SeasonProblem.SetActive(value: false);
		}
		else if ((bool)MySell && MySell.AvailableSeason > GameStateManager.Instance.Season)
		{
			DLC.gameObject.SetActive(value: false);
			NotDLC.gameObject.SetActive(value: false);
			SeasonProblem.SetActive(value: true);
		}
		else
		{
			DLC.gameObject.SetActive(value: false);
			NotDLC.gameObject.SetActive(value: true);
			SeasonProblem.SetActive(value: false);
		}
	}

	public override void Submit()
	{
		Cash.AddObjects(MySell, count);
		Back();
	}

	public override void Back()
	{
		base.Back();
	}

	public virtual void SetObject(SellableObject obj)
	{
		MySell = obj;
	}

	public virtual void IncreaseCount()
	{
		count++;
		// The cap is CountToBuy divided by the slots one item uses: with 10 slots and an item
		// using 2, count stops at 5.
		count = Mathf.RoundToInt(Mathf.Clamp(count, 0f, CountToBuy / MySell.UsedSlots()));
		UpdateTexts();
	}

	public virtual void DecreaseCount()
	{
		count--;
		// Counting down stops at 0 under the same clamp as IncreaseCount.
		count = Mathf.RoundToInt(Mathf.Clamp(count, 0f, CountToBuy / MySell.UsedSlots()));
		UpdateTexts();
	}

	public override IEnumerator ShowBlur()
	{
		MyGUI.SetActive(value: true);
		IsShowed = true;
		// The pause, the input block and the blur start one frame after MyGUI is activated.
		yield return null;
		float time = MyCanvasGroup.alpha;
		Blur.enabled = true;
		Blur.iterations = 0;
		PauseManager.Instance.SetGamePaused(pause: true, "ShopGUI");
		InputManager.SetPauseMenuBlocked(true, "Sklep");
		MyCanvasGroup.alpha = 1f;
		PreBuyGUI.HideFast();
		// The blur ramps from 0 to 10 iterations as time goes from 0 to 1; with ShowSpeed 2 that
		// takes about half a second, because unscaled delta ignores Time.timeScale.
		time = 0f;
		while (time < 1f)
		{
			yield return new WaitForEndOfFrame();
			time += Time.unscaledDeltaTime * ShowSpeed;
			Blur.iterations = Mathf.RoundToInt(time * 10f);
		}
		// Input and the menu cursor are enabled only after the blur has fully ramped in.
		MyCanvasGroup.interactable = true;
		CursorManager.Instance.SetCursorMenu(true);
	}

	public override IEnumerator HideBlur()
	{
		yield return null;
		_ = MyCanvasGroup.alpha;
		yield return new WaitForEndOfFrame();
		// Alpha fades to 0 with blur iterations tracking it (alpha 0.5 gives 5). After that, each
		// step of ShowBlur is undone: input, cursor, pause-menu block and game pause.
		while (MyCanvasGroup.alpha > 0f)
		{
			yield return new WaitForEndOfFrame();
			MyCanvasGroup.alpha -= Time.unscaledDeltaTime * ShowSpeed;
			Blur.iterations = Mathf.RoundToInt(MyCanvasGroup.alpha * 10f);
		}
		MyCanvasGroup.interactable = false;
		MyCanvasGroup.blocksRaycasts = false;
		Blur.enabled = false;
		CursorManager.Instance.SetCursorMenu(false);
		InputManager.UpdatePlayerState();
		InputManager.SetPauseMenuBlocked(false, "Sklep");
		PauseManager.Instance.SetGamePaused(pause: false, "ShopGUI");
		IsShowed = false;
		base.gameObject.SetActive(value: false);
	}

	public virtual void UpdateTexts()
	{
		if ((bool)Cash)
		{
			if ((bool)Plus)
			{
				Plus.interactable = true;
			}
			if ((bool)Minus)
			{
				Minus.interactable = true;
			}
			// Buy is enabled from count before the clamp below runs.
			Buy.interactable = count > 0;
			// This second clamp uses the raw CountToBuy, which is looser than the per-slot cap in
			// IncreaseCount.
			count = Mathf.RoundToInt(Mathf.Clamp(count, 0f, CountToBuy));
			// Example: count 3 at price 150 shows 450 followed by a dollar sign sized by the
			// rich-text tag.
			TotalCost.text = (count * MySell.MyDescriptor.Price).ToString() + "<size=\"40\">$</size>";
		}
		if ((bool)Count)
		{
			Count.text = count.ToString();
		}
		if ((bool)CountInBox && (bool)Cash && Cash.ObjectsToBuy.ContainsKey(MySell))
		{
			// Shows slots used over capacity; 3 items of 2 slots with CountToBuy 10 gives 6/10.
			CountInBox.text = (MySell.UsedSlots() * count).ToString() + "/" + CountToBuy;
		}
	}

	public void BuyDLCURL()
	{
		// Opens a store page only when the item is locked and lists at least one DLC; the first
		// listed DLC's AppId is used.
		if (MySell && MySell.AvailableInDLC.Count > 0 && !MySell.IsAvailableDLC())
		{
			Application.OpenURL("https://store.steampowered.com/app/" + MySell.AvailableInDLC[0].AppId + "/");
		}
	}
}
