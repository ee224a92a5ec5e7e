using DG.Tweening;
using System;
using System.Collections.Generic;
using System.IO;
using ThirdParty.Analytics;
using ThirdParty.IAP;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Api;

public class InAppPurchaseScreen : MonoBehaviour
{
    public GameObject fireworks;

    public static InAppPurchaseScreen instance;
    private float startingPos;

    [SerializeField]
    private RectTransform rectTransform;

    public AspectRatioFitter bgRatio;
    public Image bg;
    public Image imgCharcterTopPanel;

    public Transform bankDataParent;
    private List<BankResponse.Item> bankDataList = new List<BankResponse.Item>();
    private List<GameObject> spawnObjects = new List<GameObject>();
    private int bestProductIndex; 

    private Vector2 hiddenPosition = new Vector2(0, -1500);

    private GameObject nativeAdGO;

    public Text txtName, txtAmount, txtPurchaseAmount, txtBanner;

    public CanvasGroup canvasGroup;

    private void Awake()
    {
        instance = this;

        ActionEvents.OnLoadGameData += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    void OnLogoutPlayer()
    {
        for (int i = 0; i < spawnObjects.Count; i++)
        {
            Spawner.Destroy(spawnObjects[i]);
        }
        spawnObjects.Clear();
        bankDataList.Clear();
        EnableDisableObject(false);
    }

    void OnLoadGameData()
    {
        EnableDisableObject(true);
        bgRatio.aspectRatio = (float)AssetCache.instance.LoadSprite("game_ui_logo").texture.width / AssetCache.instance.LoadSprite("game_ui_logo").texture.height;
        this.bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        this.imgCharcterTopPanel.sprite = AssetCache.instance.LoadSprite("game_ui_avatar");

        startingPos = -ChapterScreen.canvas.rect.height;
        transform.localPosition = new Vector2(0, startingPos);

        LoadBankData();
        ResendPendingIAPs();
        EnableDisableObject(false);
    }

    public void LoadBankData()
    {
        EnableDisableObject(true);
        ResetInAppData();
        var request = new Proyecto26.RequestHelper
        {
            Uri = Assets.Scripts.Api.RestApi.getAPI_GetBankList(),
            Method = "GET"
        };

        Proyecto26.RestClient.Get<BankResponse.RootObject>(request).Then(
        response =>
        {
            this.bankDataList = response.payload.items;
            this.bestProductIndex = response.payload.bestProductIndex;

            SpawnBankData();
        })
        .Catch((err) =>
        {
            InfoPanel.instance.ShowExceptionMessage(err);
        });
    }

    private void SpawnBankData()
    {
        List<string> productIDList = new List<string>();

        for (int i = 0; i < bankDataList.Count; i++)
        {
            productIDList.Add(bankDataList[i].id);

            if (i != bestProductIndex)
            {
                // Spawn banner object.
                GameObject spawnedObject = Spawner.Spawn("InApp");
                DisplayInApp displayScript = spawnedObject.GetComponent<DisplayInApp>();
                displayScript.DisplayInAppData(bankDataList[i]);
                spawnedObject.transform.SetParent(this.bankDataParent);                
                spawnedObject.transform.SetSiblingIndex(bankDataList[i].displayOrder - 1);
                spawnedObject.transform.localScale = new Vector3(1, 1, 1);
                spawnedObject.transform.position = Vector3.zero;
                spawnedObject.transform.localPosition = Vector3.zero;
                spawnObjects.Add(spawnedObject);
            }
        }

        DisplayBestProduct();

        IAPManager.SharedInstance.OnInAppPurchaseInitialized += HandleOnInAppPurchaseInitialized;
        // Init in app purchase with list of product IDs.
        IAPManager.SharedInstance.Init(productIDList);
    }

    void DisplayBestProduct()
    {
        var priceString = IAPManager.SharedInstance.GetProductLocalizedPriceString(bankDataList[bestProductIndex].id);
        txtName.text = bankDataList[bestProductIndex].title;
        txtAmount.text = "" + bankDataList[bestProductIndex].reward;
        txtPurchaseAmount.text = string.IsNullOrEmpty(priceString) ? bankDataList[bestProductIndex].price.ToString() : priceString;

        txtBanner.transform.parent.gameObject.SetActive(true);
        if (bankDataList[bestProductIndex].bonus > 0)
            txtBanner.text = "+" + bankDataList[bestProductIndex].bonus;
        else
            txtBanner.transform.parent.gameObject.SetActive(false);
    }

    // Best Product Banner Click Event.
    public void InAppBestProductClickEvent()
    {
        LoadingPanel.instance.EnableDisableObject(true);
        IAPManager.SharedInstance.OnInAppPurchaseSuccessful += HandleOnIAPSuccess;
        IAPManager.SharedInstance.OnInAppPurchaseFailed += HandleOnIAPFailed;
        IAPManager.SharedInstance.BuyConsumable(bankDataList[bestProductIndex].id);
        AnalyticsManager.SharedInstance.TrackContentEvent("tap_iap_product", "IAP Best Product {" + bankDataList[bestProductIndex].id + "}");
    }

    // Reset/Clear In App Data.
    private void ResetInAppData()
    {
        for (int i = 0; i < spawnObjects.Count; i++)
        {
            Spawner.Destroy(spawnObjects[i]);
        }
        spawnObjects.Clear();
        bankDataList.Clear();
    }

    private void OnEnable()
    {
        instance = this;
    }

    // Bank Button Click Event.
    public void OpenBankScreen()
    {
        EnableDisableObject(true);

        canvasGroup.alpha = 0f;
        canvasGroup.DOFade(1f, 0.3f);

        rectTransform.DOAnchorPosY(0f, 0.5f).SetEase(Ease.OutQuart);
    }


    public void CloseClickEvent()
    {
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        GamePlayScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);

        AudioManager.SharedInstance.PlayButtonClickedSound();
        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.5f).SetEase(Ease.InQuart);

        canvasGroup.DOFade(0f, 0.25f);
        Invoke("WaitAndDisable", 0.75f);

        PromoteGame.instance.DisplayPromoteData();
    }

    public void WaitAndDisable()
    {
        gameObject.SetActive(false);
        transform.localPosition = new Vector2(0, startingPos);
    }

    void ChangeMotionBlur(float newValue)
    {
    }

    void OnCompleteBlur(int value)
    {
    }

    private void HandleOnInAppPurchaseInitialized(bool result)
    {
        IAPManager.SharedInstance.OnInAppPurchaseInitialized -= HandleOnInAppPurchaseInitialized;

        if (result == true)
        {
            // Update local prices.
            for (int i = 0; i < spawnObjects.Count; i++)
            {
                spawnObjects[i].GetComponent<DisplayInApp>().UpdateLocalPrice();
            }

            if (bestProductIndex < bankDataList.Count)
                txtPurchaseAmount.text = IAPManager.SharedInstance.GetProductLocalizedPriceString(bankDataList[bestProductIndex].id);
        }
    }

    private void HandleOnIAPSuccess(string _productID, string _purchaseTokenReceipt, string _transactionID)
    {
        IAPManager.SharedInstance.OnInAppPurchaseSuccessful -= HandleOnIAPSuccess;
        IAPManager.SharedInstance.OnInAppPurchaseFailed -= HandleOnIAPFailed;

        SavePending(_productID, _purchaseTokenReceipt, _transactionID);

        var request = new Proyecto26.RequestHelper
        {
            #if UNITY_ANDROID || UNITY_EDITOR
            Uri = Assets.Scripts.Api.RestApi.getAPI_PurchaseIAP(),
            #elif UNITY_IOS
            Uri = Assets.Scripts.Api.RestApi.getAPI_PurchaseIAPIOS(),
            #endif
            Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            #if UNITY_ANDROID || UNITY_EDITOR
            Body = new InAppPurchaseResponse.InputParamsAndroid() { productId = _productID, purchaseToken = _purchaseTokenReceipt, transactionId = _transactionID }
            #elif UNITY_IOS
            Body = new InAppPurchaseResponse.InputParamsIOS() { productId = _productID, transactionReceipt = _purchaseTokenReceipt, transactionId = _transactionID }
            #endif
        };

        Proyecto26.RestClient.Post<InAppPurchaseResponse.RootObject>(request).Then(
        response =>
        {
            LoadingPanel.instance.EnableDisableObject(false);

            if (GameManager.instance.Response_IsLoggedOut(response))
                return;
            else if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("getAPI_PurchaseIAP", response, true);
                return;
            }

            RemoveCompletedTransaction(_productID, _purchaseTokenReceipt, _transactionID);
            if (response.payload.duplicate == false)
            {
                MenuScreen.instance.UpdatePlayerInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);

                fireworks.SetActive(true);

                PopupScreen.instance.DisplayPopupClickEvent(
                    LocalizationManager.SharedInstance.GetValueForKey("IN_APP_PURCHASE_CONFIRMATION"),
                    LocalizationManager.SharedInstance.GetValueForKey("IN_APP_PURCHASE_CONFIRMATION_TEXT") + " " + response.payload.purchase.reward + " PAs.",
                    (btn) =>
                    {
                        fireworks.SetActive(false);
                    },
                    true, true);

                AnalyticsManager.SharedInstance.TrackIAPEvent(
                    response.payload.purchase.price,
                    response.payload.purchase.currency,
                    _productID);
            }
        })
        .Catch(InfoPanel.instance.ShowExceptionMessage);
    }

    private void HandleOnIAPFailed(string failureReason, bool showToUser)
    {
        IAPManager.SharedInstance.OnInAppPurchaseSuccessful -= HandleOnIAPSuccess;
        IAPManager.SharedInstance.OnInAppPurchaseFailed -= HandleOnIAPFailed;
        LoadingPanel.instance.EnableDisableObject(false);
        InfoPanel.instance.ShowErrorMessage(failureReason);
        if (showToUser)
            GameManager.instance.ShowErrorMessage("IAP Failed", failureReason);
    }
    public void SavePending(string productId, string purchaseTokenReceipt, string transactionId)
    {
        try
        {
            File.AppendAllText(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt", productId + " " + purchaseTokenReceipt
                + " " + transactionId + System.Environment.NewLine);
        }
        catch (Exception e)
        {
            InfoPanel.instance.ShowErrorMessage("Exception: " + e.Message);
        }
    }

    public void ResendPendingIAPs()
    {
        try
        {
            if (File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt"))
            {
                string completeFile = File.ReadAllText(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt");
                File.Delete(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt");

                if (string.IsNullOrEmpty(completeFile) == false)
                {
                    string[] allTransactions = completeFile.Split('\n');

                    for (int i = 0; i < allTransactions.Length; i++)
                    {
                        string[] items = allTransactions[i].Split(' ');

                        if (items.Length >= 3)
                        {
                            HandleOnIAPSuccess(items[0], items[1], items[2]);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            InfoPanel.instance.ShowErrorMessage("Exception: " + e.Message);
        }
    }

    public void RemoveCompletedTransaction(string productId, string purchaseToken, string transactionId)
    {
        string toBeRemovedLine = productId + " " + purchaseToken + " " + transactionId + System.Environment.NewLine;

        try
        {
            string filetext = System.IO.File.ReadAllText(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt");
            filetext = filetext.Replace(toBeRemovedLine, string.Empty);
            System.IO.File.WriteAllText(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt", filetext);
        }
        catch (Exception e)
        {
            InfoPanel.instance.ShowErrorMessage("Exception: " + e.Message);
        }
    }

    // Update.
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseClickEvent();
        }
    }
}
