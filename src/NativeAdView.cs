using GoogleMobileAds.Api;
using ThirdParty.Mediation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the native ad that mediation loads for this view (Audience Network or AdMob); clicks on
/// the ad can be turned off while another panel covers it.
/// </summary>
public class NativeAdView : MonoBehaviour
{
    public Text textAdTitle;
    public Button buttonAd;
    public GameObject adContent;

    private void Awake()
    {
        MediationManager.SharedInstance.OnNativeAdLoadedFAN += OnNativeAdLoadedFAN;
        MediationManager.SharedInstance.OnNativeAdLoadedAdmob += OnNativeAdLoadedAdmob;
        adContent.SetActive(false);
    }

    private void OnDestroy()
    {
        MediationManager.SharedInstance.OnNativeAdLoadedFAN -= OnNativeAdLoadedFAN;
        MediationManager.SharedInstance.OnNativeAdLoadedAdmob -= OnNativeAdLoadedAdmob;
    }

    private void OnNativeAdLoadedFAN(AudienceNetwork.NativeAd nativeAd)
    {
        if (nativeAd.RegisteredGameObject != gameObject)
            return;
        ShowAd(nativeAd.PlacementId);
    }

    private void OnNativeAdLoadedAdmob(UnifiedNativeAd nativeAd)
    {
        ShowAd(nativeAd.AdUnitId);
    }

    private void ShowAd(string title)
    {
        if (this == null)
            return;
        textAdTitle.text = title;
        adContent.SetActive(true);
    }

    public void EnableDisableAdClicks(bool enabled)
    {
        buttonAd.interactable = enabled;
    }
}
