namespace GoogleMobileAds.Common.Mediation.IronSource
{
    /// <summary>
    /// Client contract with a single method passing a boolean consent value.
    /// </summary>
    public interface IIronSourceClient
    {
        void SetConsent(bool consent);
    }
}
