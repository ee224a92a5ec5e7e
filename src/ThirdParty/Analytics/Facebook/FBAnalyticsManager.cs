using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

namespace ThirdParty.Analytics.Facebook
{
	/// <summary>
	/// Facebook wrapper; FindObjectOfType must find an AnalyticsManager when this object is first
	/// created.
	/// </summary>
	public class FBAnalyticsManager : MonoBehaviour
	{
		private static FBAnalyticsManager _instance;

        public static FBAnalyticsManager SharedInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("_FBAnalyticsManager").AddComponent<FBAnalyticsManager>();

					_instance.transform.parent = UnityEngine.Object.FindObjectOfType<AnalyticsManager>().transform;
                }
                return _instance;
            }
        }

        /// <summary>
        /// Safe to call repeatedly: when the SDK is already initialized only the activation
        /// callback runs.
        /// </summary>
        public void Init()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback);
            }
            else
            {
                InitCallback();
            }
        }

        public void LogContentViewedEvent(string content, string description)
        {
            var toSend = new Dictionary<string, object>()
            {
                {"fb_content_type", content },
                {"fb_description", description }
            };

            // The value of 1 counts a single view; content and description go in as the standard
            // fb_ parameters.
            FB.LogAppEvent("fb_mobile_content_view", 1, toSend);
        }

        /* [AppEvents (FACEBOOK + BallStrike)]
         * 
         *  fb_mobile_add_to_wishlist	Fires when a user saves a product, item, etc. 
         *  fb_mobile_achievement_unlocked	Fires when a user unlocks an achievement in the game. 
         *  fb_mobile_activate_app	Fires when the application is launched. 
         *  fb_mobile_add_payment_info	Fires when a user submits their payment information during the checkout process. 
         *  fb_mobile_add_to_cart	Fires when a user adds an item to the cart. 
         *  fb_mobile_complete_registration	Fires when a registration process is complete. 
         *  fb_mobile_content_view	Fires when a key page or view is reached (such as entering a level or loading a high score list). Useful for functional analysis of in-app classes and features. 
         *  fb_mobile_initiate_checkout Fires when a person enters the checkout process, prior to entering payment information. 
         *  fb_mobile_level_achieved Fires when a user reaches a designated game level. 
         *  fb_mobile_purchase	Fires when a purchase is made. 
         *  fb_mobile_search	Fires when a search is performed. 
         *  fb_mobile_spent_credits	Fires when an in-app currency is used. 
         *  fb_mobile_tutorial_completion Fires when a user completes a game tutorial or introductory walk-through. 
         *  fb_mobile_rate	Fires when an entity reveals a user's perceived value or quality. For example, a review is a "rate" event. 
         *  fb_mobile_invite Fires when a friend or friends are invited to use the app. 
         *  fb_mobile_login Fires when a user is logged. 
         *  fb_mobile_share	Fires if a share action is initiated. 
         * 
         *  https://developers.facebook.com/docs/app-events/reference
        */

        public void LogPurchaseEvent(float price, string currency, string productID)
        {
            // The product ID is sent as a custom "packagename" parameter.
            FB.LogPurchase(price, currency, new Dictionary<string, object>() { { "packagename", productID } });
        }

        /// <summary>
        /// On every resume this calls Init again, so FB.ActivateApp is logged once per return to
        /// the foreground.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            // Check the pauseStatus to see if we are in the foreground
            // or background
            if (!pauseStatus)
            {
                //App Event (Resuming from pause, so check SDK is loaded)
                Init();
            }
        }

        private void InitCallback()
        {
            // FB.Init can finish without succeeding, so this checks IsInitialized again before
            // activating.
            if (FB.IsInitialized)
            {
                // Signal an app is activated
                FB.ActivateApp();
            }
            else
            {
                // Log error
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }
    }
}
