using Firebase;
using System;
using UnityEngine;
using Firebase.Analytics;

namespace ThirdParty.Analytics.FirebaseSDK
{
    /// <summary>
    /// Firebase wrapper; logging stays disabled until the dependency check finishes asynchronously.
    /// </summary>
    public class FirebaseManager : MonoBehaviour
    {
        /// <summary>
        /// Until the check sets this to true, both log methods drop their events without any
        /// notice.
        /// </summary>
        private bool canUseFirebase = false;
        FirebaseApp app = null;

        private static FirebaseManager _instance;

        public static FirebaseManager SharedInstance
        {
            get
            {
                if(_instance == null)
                {
                    //Create the new GameObject and add the FirebaseManager script
					_instance = new GameObject("_FirebaseManager").AddComponent<FirebaseManager>();

					_instance.transform.parent = UnityEngine.Object.FindObjectOfType<AnalyticsManager>().transform;
                }

                return _instance;
            }
        }

        public void Init()
        {
            // ContinueWith can run on a background thread, so the callback sets only plain fields.
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                var dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    // Create and hold a reference to your FirebaseApp,
                    // where app is a Firebase.FirebaseApp property of your application class.
                    app = Firebase.FirebaseApp.DefaultInstance;

                    // app is now ready for use
                    if (app != null)
                    {
                        // Set only when dependencies are Available and the default app exists; if
                        // not, it stays false and no events are logged.
                        canUseFirebase = true;
                    }
                }
                else
                {
                    Debug.LogError(System.String.Format(
                      "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                    // Firebase Unity SDK is not safe to use here.
                }
            });
        }

        public void LogPurchaseEvent(float price, string currency, string productID)
        {
            if (canUseFirebase)
            {
                FirebaseAnalytics.LogEvent(
                    FirebaseAnalytics.EventEcommercePurchase,
                    new Parameter[]
                    {
                        new Parameter("Price", price),
                        new Parameter("Currency", currency),
                        new Parameter("ProductID", productID)
                    }
                );
            }
        }

        public void LogContentViewedEvent(string content, string description)
        {
            if (canUseFirebase)
            {
                // Content views go out under the view item event, apart from purchases, with
                // content parameters.
                FirebaseAnalytics.LogEvent(
                    FirebaseAnalytics.EventViewItem,
                    new Parameter[]
                    {
                        new Parameter("ContentType", content),
                        new Parameter("Description", description)
                    }
                );
            }
        }
    }
}
