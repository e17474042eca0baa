/*
 * Three separate public actions: store a locale string under the Language preference and save it,
 * destroy this GameObject, or play the click sound.
 */
using Assets.SimpleAndroidNotifications;
using I2.Loc;
using UnityEngine;

public class LanguagePrefabHandler : MonoBehaviour
{
    public void SetLanguage(string newLocale)
    {
        PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Language, newLocale);
        PlayerPrefs.Save();
    }

    public void DestroyPrefab()
    {
        Destroy(gameObject);
    }

    public void PlayClickSound()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
    }
}
