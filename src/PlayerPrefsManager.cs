/*
 * Typed front for ZPlayerPrefs: each stored setting is addressed by a PlayerPrefsKey value, and
 * each wrapper passes that value's ToString name as the storage key.
 */
using UnityEngine;

public static class PlayerPrefsManager
{
    /// <summary>
    /// Locale codes, declared as static fields rather than constants, so they can be reassigned at
    /// run time.
    /// </summary>
    public static string GERMAN_KEY = "de_DE";
    public static string ENGLISH_KEY = "en_US";
    public static string TURKISH_KEY = "tr_TR";
    public static string FRENCH_KEY = "fr_FR";
    public static string KOREAN_KEY = "ko_KR";

    /// <summary>
    /// The stored key is the member's name, so renaming a member points it at a different entry and
    /// the old value is no longer read; reordering or adding members does not affect stored data.
    /// </summary>
    public enum PlayerPrefsKey
    {
        Sound,
        Coins,
        Cloudsave,
        Language,
        LowBandwidth,
        GoogleSynced,
        GoogleAccountName,
        PreventGoogleAutoSync,
        UsernamePasswordSet,
        Username,
        Password,
        Notifications,
        GeneratedPassword,
        NextLoginBonus,
        BonusIsReady,
        CurrentLoginDays,
        ClaimedLoginDays,
        CloudTimestamp,
        HighscoreTimestamp,
        WorldHighscore,
        FacebookSynced,
        FacebookToken,
        TwitchSynced,
        TwitchToken,
        DenyOnlineGame,
        ExternalCountryVersion,
        ExternalItemsVersion,
        TargetCountryVersion,
        TargetItemsVersion,
        FirebaseRegistrationId,
        RegisteredForPush,
        QuestionsSinceLastAd,
        GamesSinceLastAd
    }

    public static void SetInt(PlayerPrefsKey key, int value)
    {
        ZPlayerPrefs.SetInt(key.ToString(), value);
    }

    public static void SetString(PlayerPrefsKey key, string value)
    {
        ZPlayerPrefs.SetString(key.ToString(), value);
    }

    public static int GetInt(PlayerPrefsKey key)
    {
        return ZPlayerPrefs.GetInt(key.ToString());
    }

    public static string GetString(PlayerPrefsKey key)
    {
        return ZPlayerPrefs.GetString(key.ToString());
    }

    public static bool HasKey(PlayerPrefsKey key)
    {
        return ZPlayerPrefs.HasKey(key.ToString());
    }

    /// <summary>
    /// True only when DenyOnlineGame has been stored and equals 1; a missing key or any other value
    /// gives false.
    /// </summary>
    public static bool UserWantsToStayOffline()
    {
        if (HasKey(PlayerPrefsManager.PlayerPrefsKey.DenyOnlineGame) && GetInt(PlayerPrefsManager.PlayerPrefsKey.DenyOnlineGame) == 1)
        {
            return true;
        }

        return false;
    }
}
