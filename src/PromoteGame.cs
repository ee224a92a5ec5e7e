using Assets.Scripts.Api;
using Proyecto26;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Promotion banner for another game. It fills the button text, background and logo from a server
/// request or from chapter-group data, caches both images, and opens the store link on tap.
/// </summary>
public class PromoteGame : MonoBehaviour
{
    public static PromoteGame instance;

    public Text txtButtonName;
    public Image imgBg;
    public Image imgGameLogo;
    public AspectRatioFitter aspectRatio;
    public AspectRatioFitter aspectRatioLogo;

    string url, imageUrl, logoUrl;
    string name;

    private void Awake()
    {
        // The last instance to wake becomes the shared one, and the banner starts hidden.
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void DisplayPromoteData()
    {
        // The request carries the auth headers, so it is only made for a logged-in user; otherwise
        // the banner is left as it was.
        if (GameManager.instance.getGameData().IsUserLoggedIn())
        {
            // Old sprites and text are cleared so a previous promotion is not shown while the new
            // one loads.
            imgBg.sprite = null;
            imgGameLogo.sprite = null;
            txtButtonName.text = null;
            RequestHelper currentRequest = new RequestHelper
            {
                Uri = RestApi.getAPI_GetPromoteDetails(),
                Method = "GET",
                Headers = GameManager.instance.getGameData().buildAuthDict()
            };
            RestClient.Get<PromoteWelsanoGames.RootObject>(currentRequest).Then(response =>
            {
                txtButtonName.text = response.payload.item.button;
                imageUrl = response.payload.item.asset.src;
                logoUrl = response.payload.item.logo;
                name = response.payload.item.name;
                // The prefixes keep the background and logo keys apart even when both files share
                // a name. OnImagesLoaded rebuilds the same keys, so the prefixes must match, e.g.
                // ".../banner.png" becomes "promote_ui_back_banner.png".
                Dictionary<string, Asset> fileList = new Dictionary<string, Asset>
            {
               { "promote_ui_back_"+Path.GetFileName(imageUrl),new Asset{ srcUrl= response.payload.item.asset.src }},
                {"promote_ui_logo_"+Path.GetFileName(logoUrl),new Asset{ srcUrl= response.payload.item.logo}}
            };
#if UNITY_IOS
                url = response.payload.item.store.ios;
#else
                url = response.payload.item.store.android;
#endif

                AssetCache.instance.EnqueueResAndWait(fileList, OnImagesLoaded);
            }).Catch(err =>
            {
                InfoPanel.instance.ShowExceptionMessage(err);
            });
        }
    }
    /// <summary>
    /// Like the server-request overload, this records the name that the tap event sends to
    /// analytics.
    /// </summary>
    public void DisplayPromoteData(ChaptersGroupResponse.Promote promoteData)
    {
        txtButtonName.text = promoteData.item.button;
        imageUrl = promoteData.item.asset.src;
        logoUrl = promoteData.item.logo;
        name = promoteData.item.name;

        Dictionary<string, Asset> fileList = new Dictionary<string, Asset>
            {
               { "promote_ui_back_"+Path.GetFileName(imageUrl),new Asset{ srcUrl= promoteData.item.asset.src }},
                {"promote_ui_logo_"+Path.GetFileName(logoUrl),new Asset{ srcUrl= promoteData.item.logo}}
            };
#if UNITY_IOS
        url = promoteData.item.store.ios;
#else
        url = promoteData.item.store.android;
#endif

        AssetCache.instance.EnqueueResAndWait(fileList, OnImagesLoaded);
    }

    void OnImagesLoaded()
    {
        string imgKey = "promote_ui_back_" + Path.GetFileName(imageUrl);

        Sprite imgBgSprite = AssetCache.instance.LoadSprite(imgKey);
        // The background ratio is width over height, as for the logo, e.g. a 1080x1920 texture
        // gives 0.5625. A background that is not cached keeps the earlier one.
        if (imgBgSprite != null)
        {
            aspectRatio.aspectRatio = (float)imgBgSprite.texture.width / imgBgSprite.texture.height;
            imgBg.sprite = imgBgSprite;
        }

        string imgKeyLogo = "promote_ui_logo_" + Path.GetFileName(logoUrl);

        Sprite imgSprite = AssetCache.instance.LoadSprite(imgKeyLogo);
        // The logo is optional: if it is not cached, the logo image and its ratio keep their
        // earlier values.
        if (imgSprite != null)
        {
            aspectRatioLogo.aspectRatio = (float)imgSprite.texture.width / imgSprite.texture.height;
            imgGameLogo.sprite = imgSprite;
        }
    }

    public void DicoverButtonClickEvent()
    {
        ThirdParty.Analytics.AnalyticsManager.SharedInstance.TrackContentEvent("tap_promote", name);
        // The store link of the platform the game was built for.
        Application.OpenURL(url);
    }
}
