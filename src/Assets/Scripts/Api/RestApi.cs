using System;

namespace Assets.Scripts.Api
{
    /// <summary>
    /// Builds every URL of the game's REST server. The base address comes from the GAME_SERVER_URL
    /// environment variable (default: this machine's loopback address); requests whose answer
    /// depends on the player's language carry the locale code, and those that identify the device
    /// carry its advertising id.
    /// </summary>
    public class RestApi
    {
        public const string SERVER_URL_VARIABLE = "GAME_SERVER_URL";
        public const string DEFAULT_SERVER_URL = "http://127.0.0.1:8080/";

        public static string getBaseUrl()
        {
            string url = Environment.GetEnvironmentVariable(SERVER_URL_VARIABLE);
            if (string.IsNullOrEmpty(url))
                url = DEFAULT_SERVER_URL;
            return url.EndsWith("/") ? url : url + "/";
        }

        // The path with the player's language and the device's advertising id.
        static string Localized(string path)
        {
            return getBaseUrl() + path + (path.Contains("?") ? "&" : "?") + "lang=" + Uri.EscapeDataString(Utils.GetLocaleCode())
                + "&adid=" + Uri.EscapeDataString(AdvertisingID.getAdvertisingID() ?? string.Empty);
        }

        public static string getPlatform()
        {
#if UNITY_IOS
            return "ios";
#else
            return "android";
#endif
        }

        public static string getAPI_BigConfiguration() { return Localized("config"); }
        public static string getAPI_downloadLocalization() { return Localized("localization"); }

        public static string getAPI_LoginGuest() { return Localized("auth/guest"); }
        public static string getAPI_welsanoUserLogin() { return Localized("auth/account"); }
        public static string getAPI_FbLoginUser() { return Localized("auth/facebook"); }
        public static string getAPI_FbRegisterUser() { return Localized("auth/facebook/register"); }
        public static string getAPI_recoverPassword() { return Localized("auth/recover"); }
        public static string getAPI_deleteAuth_Logout() { return getBaseUrl() + "auth"; }

        public static string getAPI_deleteAvatarsCurrentCache() { return getBaseUrl() + "avatar/cache"; }
        public static string getAPI_deleteAccountAllGames() { return getBaseUrl() + "account/all"; }
        public static string getAPI_deleteAccountThisGame() { return getBaseUrl() + "account"; }
        public static string getAPI_GetUserName(int avatarId) { return Localized("avatars/" + avatarId + "/username"); }
        public static string postAPI_PostUpdateUserName(int avatarId, string username)
        {
            return Localized("avatars/" + avatarId + "/username?username=" + Uri.EscapeDataString(username ?? string.Empty));
        }

        public static string getAPI_GetChaptersGroupList() { return Localized("chapters"); }
        public static string getAPI_ChapterStart(int chapterId) { return Localized("chapters/" + chapterId + "/start"); }
        public static string getAPI_ChapterRestart(int chapterId) { return Localized("chapters/" + chapterId + "/restart"); }
        public static string getAPI_ChapterAnswer(int answer) { return Localized("chapters/current/answer/" + answer); }
        public static string getAPI_GetChapterAssets() { return Localized("chapters/current/assets"); }
        public static string getAPI_chapterSMSList(int npcId) { return Localized("sms/" + npcId); }
        // The vote goes to the chapter that gameplay handed to the end of chapter screen.
        public static string getAPI_likeOrDislikeChapterEnd(int score)
        {
            return Localized("chapters/" + EndOfChapter.instance.currentChapterId + "/vote/" + score);
        }

        public static string getAPI_GetBankList() { return Localized("bank"); }
        public static string getAPI_PurchaseIAP() { return Localized("bank/purchase"); }

        public static string getAPI_checkDailyReward() { return Localized("rewards/daily"); }
        public static string getAPI_openDailyReward(int avatarId) { return Localized("rewards/daily/open?avatar=" + avatarId); }
        public static string getAPI_checkRandomChest() { return Localized("rewards/chest"); }
        public static string getAPI_openRandomChest() { return Localized("rewards/chest/open"); }

        public static string getAPI_GetFaqList() { return Localized("support/faq"); }
        public static string postAPI_PostContactDetails() { return Localized("support/contact"); }
        public static string postAPI_PostReportDetails() { return Localized("support/report"); }

        public static string getAPI_GetOurGameList() { return Localized("games"); }
        public static string getAPI_GetPictureList() { return Localized("pictures"); }
        public static string getAPI_GetPromoteDetails() { return Localized("promote"); }
    }
}
