// Stand-in for the Facebook SDK (Facebook.Unity): analytics calls are printed; a read-permission
// login signs in one stand-in account, and the Graph "/me" call answers that account's profile.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        /// <summary>The stand-in account every login signs in.</summary>
        public const string StandInUserId = "100000000000001";
        public const string StandInName = "Facebook Stand-in";
        public const string StandInEmail = "facebook.standin@example.com";

        public static bool IsInitialized { get; private set; }
        internal static void Reset() { IsInitialized = false; AccessToken.CurrentAccessToken = null; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            EngineHost.Print("Facebook: init");
            if (onInitComplete != null) EngineHost.NextFrame(() => onInitComplete());
        }
        public static void ActivateApp() { EngineHost.Print("Facebook: activate app"); }
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            EngineHost.Print("Facebook event: " + logEvent + " " + valueToSum + " " + Describe(parameters));
        }
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            EngineHost.Print("Facebook purchase: " + logPurchase + " " + currency + " " + Describe(parameters));
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            EngineHost.Print("Facebook: login with read permissions " + string.Join(",", permissions ?? new string[0]));
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = "fb-token-" + StandInUserId, UserId = StandInUserId };
            var result = new Result { AccessToken = AccessToken.CurrentAccessToken, RawResult = "{}", ResultDictionary = new Dictionary<string, object>() };
            if (callback != null) EngineHost.NextFrame(() => callback(result));
        }

        public static void LogOut()
        {
            EngineHost.Print("Facebook: logout");
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// This stub ignores the method, the form data and the fields in the query: any "/me" path
        /// gives id, name and email, and any other path gives an error. The Graph API answers the
        /// path that was asked, with only the fields requested.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new Result();
            if (!IsLoggedIn) result.Error = "Not logged in";
            else if (query.StartsWith("/me") || query.StartsWith("me"))
            {
                result.ResultDictionary = new Dictionary<string, object> { { "id", StandInUserId }, { "name", StandInName }, { "email", StandInEmail } };
                result.RawResult = Newtonsoft.Json.JsonConvert.SerializeObject(result.ResultDictionary);
            }
            else result.Error = "Unknown graph path " + query;
            if (callback != null) EngineHost.NextFrame(() => callback(result));
        }

        static string Describe(Dictionary<string, object> parameters)
        {
            if (parameters == null) return "";
            var parts = new List<string>();
            foreach (var p in parameters) parts.Add(p.Key + "=" + p.Value);
            return "{" + string.Join(", ", parts) + "}";
        }
    }
}
