namespace GoogleMobileAds.Common.Mediation.Chartboost
{
    /// <summary>
    /// Client contract with one call passing a data-collection restriction flag.
    /// </summary>
    public interface IChartboostClient
    {
        void RestrictDataCollection(bool shouldRestrict);
    }
}
