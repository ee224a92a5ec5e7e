/*
 * Loads and shows AdMob interstitial, rewarded and native ads, trying Audience Network native ads
 * first when a placement is configured. Init must run before a rewarded video is requested, since
 * it fetches the shared rewarded video object, attaches its handlers and pushes the consent flag
 * to the mediation adapters. Callers request a load, later call a Show method that reports whether
 * an ad was ready, and hear back through the public UnityAction fields.
 */
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.UnityAds;
using GoogleMobileAds.Api.Mediation.AppLovin;
using GoogleMobileAds.Api.Mediation.IronSource;
using GoogleMobileAds.Api.Mediation.Chartboost;
using UnityEngine;
using UnityEngine.Events;
using System;
using UnityEngine.SceneManagement;
using Assets.Scripts.Api.Game;
using UnityEngine.UI;
using Assets.Scripts.Api;

namespace ThirdParty.Mediation
{
	public class MediationManager : MonoBehaviour
	{
		public UnityAction OnRewardedVideoWatchedCompletely;
		/// <summary>
		/// Shared by interstitial and rewarded video closes, so a listener cannot tell which kind
		/// of ad closed.
		/// </summary>
		public UnityAction OnAdClosed;
		public UnityAction<UnifiedNativeAd> OnNativeAdLoadedAdmob;
        public UnityAction<AudienceNetwork.NativeAd> OnNativeAdLoadedFAN;

        private static MediationManager _instance;
		private InterstitialAd interstitial;
		private RewardBasedVideoAd rewardBasedVideo;
		private AudienceNetwork.NativeAd nativeAd;
		private bool euConsent = false;
		/// <summary>
		/// Counts consecutive rewarded video load failures; reset by each successful load.
		/// </summary>
		private int failedCount = 0;

		private MediationManager()
		{
		}

		public static MediationManager SharedInstance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameObject("_MediationManager").AddComponent<MediationManager>();
					DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}

		#region Unity lifecycle

		void OnDisable()
		{
			if (interstitial != null)
			{
				interstitial.Destroy();
			}
		}

		#endregion

		public void Init()
		{
			string appId = GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.admob.applications.android;

			MobileAds.Initialize(appId);

			// The rewarded video object is one shared instance, so these handlers stay attached
			// for every later load and show.
			rewardBasedVideo = RewardBasedVideoAd.Instance;
			rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
			rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;

			// In this sample the user's consent is automatically set to true.
			euConsent = true;

			// Set the user's consent to allow the Unity Ads SDK to request ads.
			UnityAds.SetGDPRConsentMetaData(euConsent);

			// Set the user's consent to allow the IronSource SDK to request ads.
			IronSource.SetConsent(euConsent);

			// Chartboost takes a restriction flag, so it gets the inverse of consent.
			Chartboost.RestrictDataCollection(!euConsent);

			AppLovin.SetHasUserConsent(true);
		}

		public void RequestNativeAdLoad(GameObject fanGO)
        {
			string placementID = GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.facebookads.android.nativeAd;

			// With an Audience Network placement configured, the AdMob native path runs only as
			// the fallback when that load fails.
			if (!string.IsNullOrEmpty(placementID))
			{
				LoadNativeAdFAN(placementID, fanGO);
			}
			else
			{
				LoadNativeAdAdmob();
			}
        }

		public void RequestInterstitialLoad()
		{
			string adUnitId = GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.admob.interstitials.android.adId;

			if (Config.IS_DEV_MODE)
			{
				// In dev mode the configured unit id is replaced by this fixed one.
				adUnitId = "ca-app-pub-3940256099942544/1033173712";
			}

			// Every call makes a new InterstitialAd and destroys the old one; only the newest has
			// its close handler attached.
			if (interstitial != null)
			{
				interstitial.Destroy();
			}
			interstitial = new InterstitialAd(adUnitId);

			// The "npa" (non-personalized ads) extra is derived from euConsent: with consent true
			// it sends "0".
			AdRequest request = new AdRequest.Builder()
				 .AddExtra("npa", euConsent ? "0" : "1")
				 .Build();

			// HandleOnInterstitialClosed detaches this handler again once this ad closes.
			interstitial.OnAdClosed += HandleOnInterstitialClosed;

			interstitial.LoadAd(request);
		}

		public void RequestRewardedVideoLoad()
		{
			string adUnitId = GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.admob.videos.android.adId;

			if (Config.IS_DEV_MODE)
			{
				adUnitId = "ca-app-pub-3940256099942544/5224354917";
			}

			AdRequest request = new AdRequest.Builder()
				.AddExtra("npa", euConsent ? "0" : "1")
				.Build();

			// rewardBasedVideo is null until Init has run, so this call needs Init first.
			rewardBasedVideo.LoadAd(request, adUnitId);
		}

		/// <summary>
		/// True when a loaded interstitial was shown, false when none was ready.
		/// </summary>
		public bool ShowInterstitial()
		{
			// A null interstitial means none was requested yet; a requested but unfinished load
			// also returns false and shows nothing.
			if (interstitial != null && interstitial.IsLoaded())
			{
				interstitial.Show();
			}
			else
			{
				return false;
			}

			return true;
		}

		public bool ShowRewardedVideo()
		{
			if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
			{
				rewardBasedVideo.Show();
				return true;
			}
			else
			{
				return false;
			}
		}

		void LoadNativeAdFAN(string placementID, GameObject fanGO)
        {
			// The earlier native ad is released before the next one takes its place.
			if (nativeAd != null)
			{
				nativeAd.Dispose();
			}
			nativeAd = new AudienceNetwork.NativeAd(placementID);

			nativeAd.RegisterGameObject(fanGO);

			nativeAd.NativeAdDidLoad += NativeAdLoadedFAN;
			nativeAd.NativeAdDidFailWithError += NativeAdFailedFAN;

			nativeAd.LoadAd();
		}

		void LoadNativeAdAdmob()
		{
			string adUnitId = GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.admob.native.android.adId;

			if (Config.IS_DEV_MODE)
			{
				adUnitId = "ca-app-pub-3940256099942544/2247696110";
			}

			// A new loader is built per call; its handlers pass the loaded ad to
			// OnNativeAdLoadedAdmob or only print the failure.
			AdLoader adLoader = new AdLoader.Builder(adUnitId)
				.ForUnifiedNativeAd()
				.Build();

			adLoader.OnUnifiedNativeAdLoaded += HandleUnifiedNativeAdLoaded;
			adLoader.OnAdFailedToLoad += HandleUnifiedNativeAdFailed;

			var request = new AdRequest.Builder()
				.AddExtra("npa", euConsent ? "0" : "1")
				.Build();

			// Send the request to load the ad.
			adLoader.LoadAd(request);
		}

		void OnRewardedVideoFinished()
		{
			if (OnRewardedVideoWatchedCompletely != null)
			{
				OnRewardedVideoWatchedCompletely();
			}
		}

		void HandleRewardBasedVideoClosed(object sender, EventArgs e)
		{
			// The next rewarded video is requested before listeners run, so one is already loading
			// when the game offers another.
			RequestRewardedVideoLoad();

			if (OnAdClosed != null)
			{
				OnAdClosed();
			}
		}

		void HandleRewardBasedVideoRewarded(object sender, Reward reward)
		{
			OnRewardedVideoFinished();
		}

		void HandleRewardBasedVideoLoaded(object sender, EventArgs e)
		{
			failedCount = 0;
		}

		void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
		{
			failedCount++;

			// Starting from 0, failures one and two retry and the third stops, giving one request
			// plus two retries until a success resets it.
			if (failedCount < 3)
				RequestRewardedVideoLoad();
		}

		void HandleUnifiedNativeAdLoaded(object sender, UnifiedNativeAdEventArgs args)
		{
			if (OnNativeAdLoadedAdmob != null)
			{
				OnNativeAdLoadedAdmob(args.nativeAd);
			}
		}

		void HandleUnifiedNativeAdFailed(object sender, AdFailedToLoadEventArgs args)
		{
			print("Admob Native ad failed to load: " + args.Message);
		}

		void HandleOnInterstitialClosed(object sender, EventArgs e)
		{
			interstitial.OnAdClosed -= HandleOnInterstitialClosed;

			if (OnAdClosed != null)
			{
				OnAdClosed();
			}
		}

        void NativeAdLoadedFAN() {

			// Both handlers are removed whether the load succeeded or failed, so this ad object
			// reaches neither again.
			nativeAd.NativeAdDidLoad -= NativeAdLoadedFAN;
			nativeAd.NativeAdDidFailWithError -= NativeAdFailedFAN;

			if(OnNativeAdLoadedFAN != null) {
                OnNativeAdLoadedFAN(nativeAd);
            }
        }

        void NativeAdFailedFAN(string error) {

			nativeAd.NativeAdDidLoad -= NativeAdLoadedFAN;
			nativeAd.NativeAdDidFailWithError -= NativeAdFailedFAN;

			// The fallback's result reaches callers through OnNativeAdLoadedAdmob rather than
			// OnNativeAdLoadedFAN.
			print("FAN Native failed to load: " + error);

			//Load Admob Native Ad as backup
            LoadNativeAdAdmob();
        }
    }
}
