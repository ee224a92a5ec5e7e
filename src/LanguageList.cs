/// <summary>
/// Public static fields holding a default language string and a ConfigBig.Languages value; any code
/// can read or replace them.
/// </summary>
public static class LanguageList
{
    public static string defaultLang;
    public static ConfigBig.Languages languageList;
}
