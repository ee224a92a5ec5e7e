/*
 * Fans analytics calls out to the Adjust, Facebook and Firebase managers. The singleton is kept
 * across scene loads, and each SDK manager parents itself under it, so it must exist before any of
 * them is first touched. Init starts all three, and each Track method forwards one event to the
 * managers it lists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Assets.Scripts.Api.Game;

using ThirdParty.Analytics.AdjustSDK;
using ThirdParty.Analytics.Facebook;
using ThirdParty.Analytics.FirebaseSDK;

namespace ThirdParty.Analytics
{
	public class AnalyticsManager : MonoBehaviour
	{
		
		private static AnalyticsManager _instance;

        public static AnalyticsManager SharedInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("_AnalyticsManager").AddComponent<AnalyticsManager>();
					DontDestroyOnLoad (_instance.gameObject);
                }
                return _instance;
            }
        }

		public void Init(){

			AdjustManager.SharedInstance.Init();
            FBAnalyticsManager.SharedInstance.Init();
            FirebaseManager.SharedInstance.Init();
		}

        public void TrackContentEvent(string contentName, string contentDescription = "")
        {
			FBAnalyticsManager.SharedInstance.LogContentViewedEvent(contentName, contentDescription);

            FirebaseManager.SharedInstance.LogContentViewedEvent(contentName, contentDescription);
        }

        public void TrackIAPEvent(double price, string currency, string productID)
        {
            // Facebook and Firebase take a float, made by printing and reparsing the double, so
            // 4.99 goes through "4.99" to 4.99f; Adjust keeps the original double.
            FBAnalyticsManager.SharedInstance.LogPurchaseEvent(float.Parse(price.ToString()), currency, productID);

            FirebaseManager.SharedInstance.LogPurchaseEvent(float.Parse(price.ToString()), currency, productID);

            AdjustManager.SharedInstance.TrackPurchaseEvent(price, currency);
        }
	}
}
