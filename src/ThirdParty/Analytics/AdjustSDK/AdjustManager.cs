/*
 * Wraps the Adjust SDK for the analytics layer. The lazily built singleton sits under the scene's
 * AnalyticsManager and carries an Adjust component set to start manually. Tracking therefore
 * begins only once Init starts the SDK with the app token from the game config. TrackPurchaseEvent
 * then sends revenue under the purchase event token from that same config.
 */
using System;
using com.adjust.sdk;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using Assets.Scripts.Api;
using Assets.Scripts.Api.Game;

namespace ThirdParty.Analytics.AdjustSDK
{
	public class AdjustManager : MonoBehaviour
	{
        Adjust adjust;

        private static AdjustManager _instance;
		private static Action<string> logHandler;

        public static AdjustManager SharedInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("_AdjustManager").AddComponent<AdjustManager>();

					// Needs an AnalyticsManager already in the scene; without one FindObjectOfType
					// returns null and reading its transform throws.
					_instance.transform.parent = UnityEngine.Object.FindObjectOfType<AnalyticsManager>().transform;

                    _instance.adjust = _instance.gameObject.AddComponent<Adjust>();
                    // Stops the component from starting on its own, so the config built in Init is
                    // the one Adjust.start uses.
                    _instance.adjust.startManually = true;
                }

                return _instance;
            }
        }

        public void Init()
        {
			string appToken = GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.adjust.appToken;

			// Dev mode pairs the sandbox environment with verbose logging; otherwise production is
			// paired with error-only logging.
			var environment = Config.IS_DEV_MODE ? AdjustEnvironment.Sandbox : AdjustEnvironment.Production;
			var logLevel = Config.IS_DEV_MODE ? AdjustLogLevel.Verbose : AdjustLogLevel.Error;
			var config = new AdjustConfig(appToken, environment);
			config.setLogLevel(logLevel);
			config.setLogDelegate(msg => Debug.Log(msg));
			Adjust.start(config);
        }

		public void TrackEvent(){

			var adjustEvent = new AdjustEvent("abc123"); // add event token from adjust dashboard
			Adjust.trackEvent(adjustEvent);

		}

		public void TrackPurchaseEvent(double price, string currency){

			var adjustEvent = new AdjustEvent(GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.adjust.eventToken.purchase);

			//adjust for purchase
			//https://help.adjust.com/en/article/revenue-and-event-tracking

			adjustEvent.setRevenue(price, currency);

			Adjust.trackEvent(adjustEvent);
		}
	}
}
