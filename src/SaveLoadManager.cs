/*
 * Saves and loads the GameState as the binary-serialized file gameState.dat under
 * Application.persistentDataPath. Loading returns the stored state when that file exists.
 * Otherwise it builds a fresh state with empty challenge lists, calls Save on it, writes default
 * preference values and returns the fresh state.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveLoadManager
{
    public static void SaveGameState(GameState currentGameState)
    {
        var bf = new BinaryFormatter();
        // FileMode.Create replaces any earlier save file.
        var file = new FileStream(Application.persistentDataPath + "/gameState.dat", FileMode.Create);
        bf.Serialize(file, currentGameState);
        file.Close();

    }
    public static GameState LoadGameState()
    {
        if (File.Exists(Application.persistentDataPath + "/gameState.dat"))
        {
            var bf = new BinaryFormatter();
            using var file = new FileStream(Application.persistentDataPath + "/gameState.dat", FileMode.Open);
            // The as cast gives null if the file holds an object that isn't a GameState.
            GameState data = bf.Deserialize(file) as GameState;
            file.Close();
            return data;
        }
        else
        {
            var gameState = new GameState();
            // Both challenge lists start empty rather than null for a first run.
            gameState.FinishedGamesChallengeObjects = new List<FinishedChallengeObject>();
            gameState.PendingChallengeObjects = new List<PendingGameObject>();
            
            // After Save on the fresh state, sound, cloud save and notifications are set to 1 and
            // every other flag and ad counter to 0, and then ZPlayerPrefs.Save is called.
            gameState.Save();
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Sound, 1);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave, 1);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.LowBandwidth, 0);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Notifications, 1);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced, 0);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.UsernamePasswordSet, 0);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.RegisteredForPush, 0);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.QuestionsSinceLastAd, 0);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.GamesSinceLastAd, 0);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.BonusIsReady, 0);
            ZPlayerPrefs.Save();

            return gameState;
        }
    }
}
