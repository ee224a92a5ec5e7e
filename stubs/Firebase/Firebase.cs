// Stand-in for Firebase (app and analytics): dependencies answer Available; events are printed.
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailableOther }

    public class FirebaseApp
    {
        static readonly FirebaseApp instance = new FirebaseApp();
        public static FirebaseApp DefaultInstance { get { return instance; } }
        /// <summary>
        /// Answers Available at once, without the check of Google Play services (and the attempt to
        /// fix them) that the Firebase SDK makes on Android.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name, value;
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue.ToString(); }
        public Parameter(string parameterName, double parameterValue) { name = parameterName; value = parameterValue.ToString(); }
    }

    public static class FirebaseAnalytics
    {
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public const string EventViewItem = "view_item";
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            EngineHost.Print("Firebase event: " + name + " {" + string.Join(", ", (parameters ?? new Parameter[0]).Select(p => p.name + "=" + p.value)) + "}");
        }
        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }
    }
}
