using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers shared by the screens.
/// </summary>
public static class Utils
{
    private const string LOCALE_KEY = "_locale_code";
    private const string DEFAULT_LOCALE = "en";

    // Device models of the iPhone X family (notched screens).
    private static readonly string[] SERIES_X_MODELS =
    {
        "iPhone10,3", "iPhone10,6", "iPhone11,2", "iPhone11,4", "iPhone11,6", "iPhone11,8",
        "iPhone12,1", "iPhone12,3", "iPhone12,5"
    };

    public static string GetLocaleCode()
    {
        return PlayerPrefs.GetString(LOCALE_KEY, DEFAULT_LOCALE);
    }

    public static void SetLocaleCode(string code)
    {
        PlayerPrefs.SetString(LOCALE_KEY, code);
    }

    /// <summary>
    /// The language's own name, e.g. "es" gives "Español"; an unknown code is returned as it is.
    /// </summary>
    public static string GetLanguageName(string langCode)
    {
        try
        {
            string name = new CultureInfo(langCode).NativeName;
            if (string.IsNullOrEmpty(name))
                return langCode;
            return char.ToUpper(name[0]) + name.Substring(1);
        }
        catch (Exception)
        {
            return langCode;
        }
    }

    public static string GetStoreLink()
    {
#if UNITY_IOS
        return "itms-apps://itunes.apple.com/app/" + Application.identifier;
#else
        return "https://play.google.com/store/apps/details?id=" + Application.identifier;
#endif
    }

    /// <summary>
    /// An asset cache key for a URL: its letters and digits, the rest as underscores.
    /// </summary>
    public static string UrlAsKey(string url)
    {
        var key = new StringBuilder("url_");
        foreach (char c in url ?? string.Empty)
            key.Append(char.IsLetterOrDigit(c) ? c : '_');
        return key.ToString();
    }

    /// <summary>
    /// "#RRGGBB" or "#RRGGBBAA"; anything else gives white.
    /// </summary>
    public static Color Color(string colorStr)
    {
        Color color;
        if (ColorUtility.TryParseHtmlString(colorStr, out color))
            return color;
        return UnityEngine.Color.white;
    }

    public static bool CheckIfSeriesX()
    {
        return Array.IndexOf(SERIES_X_MODELS, SystemInfo.deviceModel) >= 0;
    }

    /// <summary>
    /// Puts a native ad view under parent at the sibling index and asks mediation to load an ad
    /// into it. No prefab gives no view.
    /// </summary>
    public static GameObject CreateNativeAd(GameObject prefab, Transform parent, int index)
    {
        if (prefab == null)
            return null;

        GameObject nativeAd = UnityEngine.Object.Instantiate(prefab, parent);
        nativeAd.transform.SetSiblingIndex(index);
        ThirdParty.Mediation.MediationManager.SharedInstance.RequestNativeAdLoad(nativeAd);
        return nativeAd;
    }
}
