/*
 * Turns the saved game's version, highscore, current XP and ranking level, plus the global coin
 * count, into a compact JSON object. UploadSavegame sends that string as the data attribute of a
 * CloudSave log event. On a response without errors, it records the local time as the cloud
 * timestamp. GetSerializedSavegame returns the same string without sending it.
 */
using System;
using System.Xml.Serialization;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public static class GamesparksSavegameSerializer {

    static int _retries;

    public static void UploadSavegame(GameState saveGameState)
    {
        //Did not use json.net as depemndacy for single parameter
        string eventAttributeData = "{";
        // Example: values 3, 120, 50, 7 and 2 give {"v":3,"h":120,"c":50,"x":7,"r":2}. These keys
        // must stay in step with GetSerializedSavegame.
        eventAttributeData += "\"v\":" + saveGameState.GetVersion();
        eventAttributeData += ",\"h\":" + saveGameState.GetHighscore();
        eventAttributeData += ",\"c\":" + GameManager.AvailableCoins;
        eventAttributeData += ",\"x\":" + saveGameState.GetCurrentXp();
        eventAttributeData += ",\"r\":" + saveGameState.GetRankingLevel();
        eventAttributeData += "}";
        
        new LogEventRequest().SetEventKey("CloudSave").SetEventAttribute("data", eventAttributeData).SetDurable(true).Send((response) =>
        {
            if (!response.HasErrors)
            {
                // The timestamp is stored as DateTime.ToBinary text and saved at once so it
                // persists.
                PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.CloudTimestamp,DateTime.Now.ToBinary().ToString());
                ZPlayerPrefs.Save();
            }
        });
    }

    public static string GetSerializedSavegame(GameState saveGameState)
    {
        //Did not use json.net as depemndacy for single parameter
        string eventAttributeData = "{";
        eventAttributeData += "\"v\":" + saveGameState.GetVersion();
        eventAttributeData += ",\"h\":" + saveGameState.GetHighscore();
        eventAttributeData += ",\"c\":" + GameManager.AvailableCoins;
        eventAttributeData += ",\"x\":" + saveGameState.GetCurrentXp();
        eventAttributeData += ",\"r\":" + saveGameState.GetRankingLevel();
        eventAttributeData += "}";
        return eventAttributeData;
    }
}
