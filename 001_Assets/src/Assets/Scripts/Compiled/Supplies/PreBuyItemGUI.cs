/*
 * Small item preview shown before the full purchase window. It fills in the name, price, cart
 * count, description and action-button icon from the current SellableObject. Pressing the Action
 * input opens BuyItem with a link back to this preview. Its fade overrides take effect at once, so
 * unlike the base panel it neither pauses the game nor blurs the view. SetObject must be called
 * before Show, because Show reads MyObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GoldDigger;
using System.Collections.Generic;
using Rewired;

public class PreBuyItemGUI : ShopGUI
{
    public BuyItemGUI BuyItem;
    public SellableObject MyObject;

    public Text ItemName;
    public Text ItemPrice;
    public Text ShopCartItem;
    public Text ItemDesc;

    public Image ButtonImg;

    public void SetObject(SellableObject sel) {
        MyObject = sel;
    }

    public override void Show() {
        // The opening steps run only once per showing, but the texts below are refreshed on every
        // call, so Show can be called again to switch items while the preview is open.
        if (!IsShowed) {
            MyCanvasGroup.blocksRaycasts = true;
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(ShowBlur());
            OnSelect();

            Singleton<HUD>.Instance.SetPrompt(false, string.Empty, null);
            Singleton<HUD>.Instance.SetPrompt2(false, string.Empty, null);
        }
        ItemName.text = new LocalizationKey(MyObject.MyDescriptor.ItemName).GetLocalized();
        ItemPrice.text = MyObject.MyDescriptor.Price.ToString();
        // The cart count comes from BuyItem's own register when it has one, otherwise from the
        // register on its BuyItemCarGUI component.
        if (BuyItem.Cash) {
            ShopCartItem.text = BuyItem.Cash.GetItemsCountInCart().ToString();
        }
        else {
            ShopCartItem.text =  BuyItem.GetComponent<BuyItemCarGUI>().CashCar.GetItemsCountInCart().ToString();
        }
        // Both icon branches read the mapping fetched here for the Action key.
        var keyMapActin = InputManager.Instance.GetActionKey("Action", ControllerType.Keyboard);

        if (InputManager.IsKeyboard()) {
            ButtonImg.sprite = ButtonsManager.Instance.GetButton(keyMapActin.keyCode);
        }
        else {
            ButtonImg.sprite = ButtonsManager.Instance.GetButtonJoy(keyMapActin.elementIdentifierName);
        }
        ItemDesc.text = new LocalizationKey(MyObject.MyDescriptor.ItemDescription).GetLocalized();
    }

    public void Update() {
        if (IsShowed) {
            if (InputManager.GetButtonDown("Action")) {
                ShowMore();
            }
        }
    }

    public override IEnumerator ShowBlur() {
        MyGUI.SetActive(true);
        IsShowed = true;
        var time = MyCanvasGroup.alpha;
        Blur.enabled = false;
        MyCanvasGroup.alpha = 1f;
        Blur.iterations = Mathf.RoundToInt(MyCanvasGroup.alpha * 10);
        MyCanvasGroup.interactable = true;
        yield return new WaitForEndOfFrame();
    }

    public override IEnumerator HideBlur() {
        MyCanvasGroup.alpha = 0f;
        Blur.iterations = Mathf.RoundToInt(MyCanvasGroup.alpha * 10);
        MyCanvasGroup.interactable = false;
        MyCanvasGroup.blocksRaycasts = false;
        Blur.enabled = false;
        InputManager.UpdatePlayerState();
        IsShowed = false;
        gameObject.SetActive(false);
        yield return null;
    }

    public void ShowMore() {
        BuyItem.gameObject.SetActive(true);
        BuyItem.Show();
        BuyItem.PreBuyGUI = this;
    }

    /// <summary>
    /// Hides at once without a coroutine; unlike HideBlur it leaves interactable, raycast blocking
    /// and the player input state unchanged.
    /// </summary>
    public void HideFast() {
        gameObject.SetActive(false);
        IsShowed = false;
        MyCanvasGroup.alpha = 0f;
    }

    public override void Back() {
        if (IsShowed) {
            StopAllCoroutines();
            StartCoroutine(HideBlur());
        }
    }
}
