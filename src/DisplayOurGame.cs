using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using ThirdParty.Analytics;

public class DisplayOurGame : MonoBehaviour {

	public Text txtButtonTitle;
	public Image imgGameBg;
	public Image imgGameLogo;
	public AspectRatioFitter aspectRatio;
	public AspectRatioFitter aspectRatioLogo;
 
	private string url;
	private string imageUrl;
	private string logoUrl;
	private string name;

	public void DisplayOurGameData(OurGamesResponse.Items item)
	{
		txtButtonTitle.text = item.button;
		imageUrl = item.asset.src;
		logoUrl = item.logo;
		name = item.name;
		// Prefixes keep background and logo files apart when both URLs end in the same file name.
		string resName = "promote_ui_back_" + Path.GetFileName(imageUrl);
		string resNameLogo = "promote_ui_logo_" + Path.GetFileName(logoUrl);
		Dictionary<string,Asset> localAssets = 
			new Dictionary<string, Asset> ()  
			{  
				{resName, new Asset{srcUrl = item.asset.src,isExpirable = false, forceLocalFileName=resName}},  
				{resNameLogo, new Asset{srcUrl = item.logo,isExpirable = false, forceLocalFileName=resNameLogo}}
			};  
		AssetCache.instance.EnqueueResAndWait(localAssets,OnImagesLoaded);
#if UNITY_IOS
		url = item.store.ios;
#else
		url = item.store.android;
#endif
	}

	/// <summary>
	/// Names are rebuilt from the stored URLs, so they must match the ones used when enqueuing.
	/// </summary>
	void OnImagesLoaded()
	{
		string resName = "promote_ui_back_" + Path.GetFileName(imageUrl);
		// Background and logo ratios are both width over height; an image that is not cached is
		// left out.
		Sprite bgSprite = AssetCache.instance.LoadSprite(resName);
		if (bgSprite != null)
		{
			aspectRatio.aspectRatio = (float)bgSprite.texture.width / bgSprite.texture.height;
			imgGameBg.sprite = bgSprite;
		}
	
		string resNameLogo = "promote_ui_logo_" + Path.GetFileName(logoUrl);
		Sprite logoSprite = AssetCache.instance.LoadSprite(resNameLogo);
		if (logoSprite != null)
		{
			aspectRatioLogo.aspectRatio = (float)logoSprite.texture.width / logoSprite.texture.height;
			imgGameLogo.sprite = logoSprite;
		}
    }

	/// <summary>
	/// Opens the store link stored by DisplayOurGameData for the platform the game was built for.
	/// </summary>
	public void DicoverButtonClickEvent()
	{
		AnalyticsManager.SharedInstance.TrackContentEvent("tap_promote", name);
		Application.OpenURL(url);
	}
}
