/*
 * Stores the GDPR age-gate results and consent answers in ZPlayerPrefs, under the names of the
 * GdprPrefsKey values. After each consent change it sends a snapshot of all keys to GameSparks as
 * a durable log event. A consent has three states: 0 is unanswered, 1 is granted and 2 is
 * declined. A missing key counts as unanswered.
 */
using System;
using GameSparks.Api.Requests;
using UnityEngine;

public static class GdprPrefsManager
{
    private const int DeclinedConsentInt = 2;

    private const int GrantedConsentInt = 1;

    private const int UnansweredConsent = 0;

    public enum GdprPrefsKey
    {
        PlayerIsChild,
        GdprGatePassed,
        FirebaseConsentGranted,
        GamesparksConsentGranted,
        PlayGamesSyncConsentGranted
    }

    public static bool IsPlayerChild()
    {
        // Only a stored 1 counts as a child.
        var isChildInt = ZPlayerPrefs.GetInt(GdprPrefsKey.PlayerIsChild.ToString());
        return isChildInt == 1;
    }

    public static void SetPlayerIsChild(bool isChild)
    {
        ZPlayerPrefs.SetInt(GdprPrefsKey.PlayerIsChild.ToString(), isChild ? 1 : 0);
    }

    public static void SaveGdprAgeGatePassed()
    {
        ZPlayerPrefs.SetInt(GdprPrefsKey.GdprGatePassed.ToString(), 1);
    }

    public static bool IsGdprGatePassed()
    {
        var gdprGatePassed = ZPlayerPrefs.GetInt(GdprPrefsKey.GdprGatePassed.ToString());
        return gdprGatePassed == 1;
    }

    public static void SaveGrantedConsent(GdprPrefsKey consentKey)
    {
        ZPlayerPrefs.SetInt(consentKey.ToString(), GrantedConsentInt);
        UploadConsentJsonData();
    }

    public static void SaveDeclinedConsent(GdprPrefsKey consentKey)
    {
        ZPlayerPrefs.SetInt(consentKey.ToString(), DeclinedConsentInt);
        UploadConsentJsonData();
    }

    /// <summary>
    /// A missing key reads as not granted, and both declined and unanswered also return false.
    /// </summary>
    public static bool IsConsentGranted(GdprPrefsKey consentKey)
    {
        if (!ZPlayerPrefs.HasKey(consentKey.ToString()))
        {
            return false;
        }

        var isGrantedInt = ZPlayerPrefs.GetInt(consentKey.ToString());
        return isGrantedInt == GrantedConsentInt;
    }

    /// <summary>
    /// Only a missing key or a stored 0 counts as unanswered. Values 1 and 2 are both answered.
    /// </summary>
    public static bool IsConsentUnanswered(GdprPrefsKey consentKey)
    {
        if (!ZPlayerPrefs.HasKey(consentKey.ToString()))
        {
            return true;
        }

        var consentInt = ZPlayerPrefs.GetInt(consentKey.ToString());
        return consentInt == UnansweredConsent;
    }

    /// <summary>
    /// Builds a flat JSON object by hand from every GdprPrefsKey value in declaration order, so
    /// PlayerIsChild and GdprGatePassed are included too. A stored 1 reads as granted, 2 as
    /// declined, and anything else as unanswered. For example, if only FirebaseConsentGranted holds
    /// 1, the output starts
    /// {"PlayerIsChild":"unanswered","GdprGatePassed":"unanswered","FirebaseConsentGranted":"granted".
    /// </summary>
    private static void UploadConsentJsonData()
    {
        var consentJsonObject = "{";

        var firstObject = true;
        foreach (var consentType in Enum.GetValues(typeof(GdprPrefsKey)))
        {
            var prefsInt = UnansweredConsent;
            if (ZPlayerPrefs.HasKey(consentType.ToString()))
            {
                prefsInt = ZPlayerPrefs.GetInt(consentType.ToString());
            }

            var text = "unanswered";
            switch (prefsInt)
            {
                case GrantedConsentInt:
                    text = "granted";
                    break;
                case DeclinedConsentInt:
                    text = "declined";
                    break;
            }
            // The firstObject flag keeps the leading comma off the first entry.
            if (firstObject)
            {
                consentJsonObject += "\"" + consentType + "\":\"" + text + "\"";
                firstObject = false;
            }
            else
            {
                consentJsonObject += ",\"" + consentType + "\":\"" + text + "\"";
            }
        }

        consentJsonObject += "}";

        Debug.Log("sending consent data: " + consentJsonObject);
        // The response JSON is only logged, and the outcome of the upload never changes the stored
        // preferences.
        new LogEventRequest()
            .SetEventKey("SaveGrantedConsents")
            .SetEventAttribute("data", consentJsonObject)
            .SetDurable(true)
            .Send((response) =>
            {
                Debug.Log(response.JSONString);
            });
    }
}
