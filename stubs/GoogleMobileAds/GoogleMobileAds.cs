// Stand-in for the Google Mobile Ads plug-in (AdMob) and its mediation adapters: ads load and report
// loaded on the next frame; a shown interstitial reports closed; a shown rewarded video reports its
// reward, then closed; native ads report loaded. Each show, with its request's extras, and each
// consent call is printed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { EngineHost.Print("Ads: initialized " + appId); }
    }

    public class AdRequest
    {
        internal string extras = "";
        public class Builder
        {
            readonly AdRequest request = new AdRequest();
            public Builder AddExtra(string key, string value) { request.extras += " " + key + "=" + value; return this; }
            public AdRequest Build() { return request; }
        }
    }

    public class Reward : EventArgs { }
    public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }
    public class UnifiedNativeAd { public string AdUnitId { get; internal set; } }
    public class UnifiedNativeAdEventArgs : EventArgs { public UnifiedNativeAd nativeAd { get; set; } }

    /// <summary>An interstitial or a rewarded video: loads on the next frame, shows once a load, then reports closed.</summary>
    public abstract class FullScreenAd
    {
        protected string adUnitId;
        string extras;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;
        protected void Load(AdRequest request) { extras = request.extras; EngineHost.NextFrame(() => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }); }
        public bool IsLoaded() { return loaded; }
        protected abstract string Kind { get; }
        protected virtual void Watched() { }
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            EngineHost.Print("Ad shown: " + Kind + " " + adUnitId + extras);
            EngineHost.NextFrame(() => { Watched(); OnAdClosed?.Invoke(this, EventArgs.Empty); });
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        protected override string Kind { get { return "interstitial"; } }
        public void LoadAd(AdRequest request) { Load(request); }
        /// <summary>
        /// Does nothing in this stub, while the plug-in's Destroy releases the native interstitial.
        /// </summary>
        public void Destroy() { }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        static RewardBasedVideoAd instance = new RewardBasedVideoAd();
        internal static void Reset() { instance = new RewardBasedVideoAd(); }
        public static RewardBasedVideoAd Instance { get { return instance; } }
        /// <summary>
        /// Never raised in this stub, since every load succeeds; the plug-in raises it when a
        /// rewarded video fails to load.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        protected override string Kind { get { return "rewarded video"; } }
        public void LoadAd(AdRequest request, string adUnitId) { this.adUnitId = adUnitId; Load(request); }
        protected override void Watched() { OnAdRewarded?.Invoke(this, new Reward()); }
    }

    public class AdLoader
    {
        string adUnitId;
        public event EventHandler<UnifiedNativeAdEventArgs> OnUnifiedNativeAdLoaded;
        /// <summary>
        /// Never raised in this stub, since every load succeeds; the plug-in raises it when a
        /// native ad fails to load.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public void LoadAd(AdRequest request)
        {
            EngineHost.NextFrame(() =>
            {
                EngineHost.Print("Ad shown: native " + adUnitId + request.extras);
                OnUnifiedNativeAdLoaded?.Invoke(this, new UnifiedNativeAdEventArgs { nativeAd = new UnifiedNativeAd { AdUnitId = adUnitId } });
            });
        }
        public class Builder
        {
            readonly string adUnitId;
            public Builder(string adUnitId) { this.adUnitId = adUnitId; }
            /// <summary>
            /// Returns the builder unchanged; in the plug-in this call asks the loader for unified
            /// native ads.
            /// </summary>
            public Builder ForUnifiedNativeAd() { return this; }
            public AdLoader Build() { return new AdLoader { adUnitId = adUnitId }; }
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
    public static class UnityAds { public static void SetGDPRConsentMetaData(bool consent) { EngineHost.Print("Ads consent: UnityAds " + consent); } }
}
namespace GoogleMobileAds.Api.Mediation.IronSource
{
    public static class IronSource { public static void SetConsent(bool consent) { EngineHost.Print("Ads consent: IronSource " + consent); } }
}
namespace GoogleMobileAds.Api.Mediation.Chartboost
{
    public static class Chartboost { public static void RestrictDataCollection(bool shouldRestrict) { EngineHost.Print("Ads consent: Chartboost restrict " + shouldRestrict); } }
}
namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    public static class AppLovin { public static void SetHasUserConsent(bool consent) { EngineHost.Print("Ads consent: AppLovin " + consent); } }
}
