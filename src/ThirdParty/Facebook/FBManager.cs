/*
 * Signs the player in with Facebook and passes on their profile through one lazily made shared
 * object. LoginWithReadPerm first initializes the SDK if it is not yet initialized, then asks for
 * the public profile and email. After a successful login, HandleLoginResult keeps the token and
 * asks the Graph for id, name and email, then raises the event with the token, id, email and name
 * in that order. A failed or cancelled login, or a failed Graph call, raises nothing.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace ThirdParty.Facebook
{
    /// <summary>
    /// Wraps the Facebook SDK's sign-in: LoginWithReadPerm logs in, reads the player's profile
    /// from the Graph "/me" call and raises OnFacebookProfileLoaded(token, id, email, name).
    /// </summary>
    public class FBManager
    {
        private static FBManager _instance;

        public event Action<string, string, string, string> OnFacebookProfileLoaded;

        private FBManager()
        {
        }

        public static FBManager SharedInstance
        {
            get
            {
                if (_instance == null)
                    _instance = new FBManager();
                return _instance;
            }
        }

        public void Init()
        {
            if (!FB.IsInitialized)
                FB.Init();
        }

        public void LoginWithReadPerm()
        {
            Init();
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" }, HandleLoginResult);
        }

        public void LogoutUser()
        {
            if (FB.IsLoggedIn)
                FB.LogOut();
        }

        private void HandleLoginResult(ILoginResult result)
        {
            // An error, a cancellation, a missing result or a missing token all stop here without
            // any event.
            if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled || result.AccessToken == null)
                return;

            string token = result.AccessToken.TokenString;
            FB.API("/me?fields=id,name,email", HttpMethod.GET, profile =>
            {
                if (!string.IsNullOrEmpty(profile.Error) || profile.ResultDictionary == null)
                    return;

                if (OnFacebookProfileLoaded != null)
                    OnFacebookProfileLoaded(token, Read(profile, "id"), Read(profile, "email"), Read(profile, "name"));
            });
        }

        private static string Read(IGraphResult result, string key)
        {
            object value;
            // A key that is missing or holds null reads as an empty string, so listeners never get
            // null for id, email or name.
            return result.ResultDictionary.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
        }
    }
}
