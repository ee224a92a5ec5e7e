/*
 * Shows one in-app purchase offer and carries out its purchase. DisplayInAppData fills the labels
 * and stores the item. InAppPurchaseClickEvent subscribes this instance to the shared IAPManager
 * events and starts the store purchase. The store result arrives in one of two handlers, and each
 * handler unsubscribes both. On success the receipt is saved as pending, sent to the server, and
 * cleared only once the server accepts it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ThirdParty.IAP;
using Assets.Scripts.Api;
using Proyecto26;
using ThirdParty.Analytics;

public class DisplayInApp : MonoBehaviour
{
    public Text txtName;//title
    public Text txtAmount;//reward
    public Text txtPurchaseAmount;//price
    public Text txtBanner;//bonus
    /// <summary>
    /// Set by DisplayInAppData; the price refresh and purchase methods read its id, so they must
    /// run after it.
    /// </summary>
    private BankResponse.Item item;

    public void DisplayInAppData(BankResponse.Item item)
    {
        string localizedPrice = IAPManager.SharedInstance.GetProductLocalizedPriceString(item.id);

        this.item = item;

        txtName.text = item.title;
        txtAmount.text = string.Empty + item.reward;
        // The store's localized string wins; if the store returns null or empty, the raw
        // item.price is shown instead.
        txtPurchaseAmount.text = string.IsNullOrEmpty(localizedPrice) ? item.price.ToString() : localizedPrice;
        // The banner parent is switched on first because the object may still be hidden from an
        // earlier item; it is hidden again when bonus is zero or less, and a bonus of 50 shows
        // "+50".
        txtBanner.transform.parent.gameObject.SetActive(true);
        if (item.bonus > 0)
        {
            txtBanner.text = "+" + item.bonus;
        }
        else
            txtBanner.transform.parent.gameObject.SetActive(false);
    }

    public void UpdateLocalPrice()
    {
        // Writes the store string as it comes, with no fallback to item.price.
        txtPurchaseAmount.text = IAPManager.SharedInstance.GetProductLocalizedPriceString(item.id);
    }

    public void InAppPurchaseClickEvent()
    {
        LoadingPanel.instance.EnableDisableObject(true);

        // Both handlers are added for each click, and whichever one fires removes both, so one
        // click is paired with one store result.
        IAPManager.SharedInstance.OnInAppPurchaseSuccessful += HandleOnIAPSuccess;
        IAPManager.SharedInstance.OnInAppPurchaseFailed += HandleOnIAPFailed;
        IAPManager.SharedInstance.BuyConsumable(item.id);
        AnalyticsManager.SharedInstance.TrackContentEvent("tap_iap_product", "IAP Normal Product {" + item.id + "}");
    }

    private void HandleOnIAPSuccess(string _productID, string _purchaseTokenReceipt, string _transactionID)
    {
        IAPManager.SharedInstance.OnInAppPurchaseSuccessful -= HandleOnIAPSuccess;
        IAPManager.SharedInstance.OnInAppPurchaseFailed -= HandleOnIAPFailed;

        // The receipt is saved before the server call so it stays recorded if the request fails or
        // returns errors.
        InAppPurchaseScreen.instance.SavePending(_productID, _purchaseTokenReceipt, _transactionID);

        RequestHelper requestAndroid = new RequestHelper
        {
            Uri = RestApi.getAPI_PurchaseIAP(),
            Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new InAppPurchaseResponse.InputParamsAndroid
            {
                productId = _productID,
                purchaseToken = _purchaseTokenReceipt,
                transactionId = _transactionID,
            }
        };

        // The loading panel shown at the click is hidden here once the server answers; a thrown
        // request goes to Catch instead.
        RestClient.Post<InAppPurchaseResponse.RootObject>(requestAndroid).Then(response =>
        {
            LoadingPanel.instance.EnableDisableObject(false);

            // Both early returns leave the pending transaction in place.
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_PurchaseIAP", response, true);
                return;
            }

            // The pending record is removed only after a response with no logout and no errors.
            InAppPurchaseScreen.instance.RemoveCompletedTransaction(_productID, _purchaseTokenReceipt, _transactionID);

            // For a purchase the server marks as duplicate, the pending record is still cleared,
            // but energy, the confirmation popup and revenue tracking are skipped.
            if (!response.payload.duplicate)
            {
                MenuScreen.instance.UpdatePlayerInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);

                InAppPurchaseScreen.instance.fireworks.SetActive(true);
                PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("IN_APP_PURCHASE_CONFIRMATION"), LocalizationManager.SharedInstance.GetValueForKey("IN_APP_PURCHASE_CONFIRMATION_TEXT") + " " + response.payload.purchase.reward + " PA.",
                    delegate (int button)
                    {
                        InAppPurchaseScreen.instance.fireworks.SetActive(false);
                    }, true, true);

                AnalyticsManager.SharedInstance.TrackIAPEvent(response.payload.purchase.price, response.payload.purchase.currency, _productID);

            }
        }).Catch(InfoPanel.instance.ShowExceptionMessage);
    }

    private void HandleOnIAPFailed(string failureReason, bool showToUser)
    {
        IAPManager.SharedInstance.OnInAppPurchaseSuccessful -= HandleOnIAPSuccess;
        IAPManager.SharedInstance.OnInAppPurchaseFailed -= HandleOnIAPFailed;

        LoadingPanel.instance.EnableDisableObject(false);

        InfoPanel.instance.ShowErrorMessage(failureReason);
        // The failure reason is always passed to the info panel; the dialog appears only when the
        // store flags it for the user.
        if (showToUser)
        {
            GameManager.instance.ShowErrorMessage("IAP Failed", failureReason);
        }
    }
}
