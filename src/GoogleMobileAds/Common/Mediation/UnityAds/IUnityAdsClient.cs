namespace GoogleMobileAds.Common.Mediation.UnityAds
{
    /// <summary>
    /// Client contract with one method passing a boolean GDPR consent flag.
    /// </summary>
    public interface IUnityAdsClient
    {
        void SetGDPRConsentMetaData(bool consent);
    }
}
