/*
 * Client contract: an Initialize call plus two boolean setters for consent and age restriction.
 */
namespace GoogleMobileAds.Common.Mediation.AppLovin
{
    public interface IAppLovinClient
    {
        void Initialize();
        void SetHasUserConsent(bool hasUserConsent);
        void SetIsAgeRestrictedUser(bool isAgeRestrictedUser);
    }
}
