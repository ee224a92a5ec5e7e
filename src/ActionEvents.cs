/*
 * Four parameterless static events, each paired with a raiser; listeners attach to an event and
 * any code calls its raiser to run them all in order, synchronously.
 */
using System;

/// <summary>
/// Game-wide events. Each raiser calls its event only when someone listens.
/// </summary>
public static class ActionEvents
{
    public static event Action OnLoadGameData;
    public static event Action OnLogoutPlayer;
    public static event Action OnLanguageChanged;
    public static event Action OnChestRewardAvailable;

    public static void LoadGameData()
    {
        // The null test matters because invoking an event with no subscribers would throw a
        // NullReferenceException.
        if (OnLoadGameData != null)
            OnLoadGameData();
    }

    public static void LogoutPlayer()
    {
        if (OnLogoutPlayer != null)
            OnLogoutPlayer();
    }

    public static void LanguageChanged()
    {
        if (OnLanguageChanged != null)
            OnLanguageChanged();
    }

    public static void ChestRewardIsAvailable()
    {
        if (OnChestRewardAvailable != null)
            OnChestRewardAvailable();
    }
}
