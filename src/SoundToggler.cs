using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mute toggle. The stored sound key means the opposite: 1 is sound on, 0 is muted. A missing key
/// counts as sound on.
/// </summary>
public class SoundToggler : MonoBehaviour
{
    private Toggle _muteToggle;

    // Start is called before the first frame update
    private void Start()
    {
        _muteToggle = GetComponent<Toggle>();

        //First read settings and update our checkbox.

       int soundSetting = 1;

        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Sound))
        {
            soundSetting = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Sound);
        }

        
        // The toggle is on when the sound is muted.
        if (soundSetting == 0)
        {
            _muteToggle.isOn = true;
        }
        else
        {
            _muteToggle.isOn = false;
        }

        _muteToggle.onValueChanged.AddListener(SoundToggled);

    }

    private void SoundToggled(bool muteSound)
    {
        if(muteSound == true)
        {
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Sound, 0);
            
            ZPlayerPrefs.Save();

            // Muting happens after saving, so no click sound plays.
            QuizAudioPlayer.Instance.Mute();

        }
        else
        {
            // Unmutes before playing the click, so the click is heard.
            QuizAudioPlayer.Instance.UnMute();
            QuizAudioPlayer.Instance.PlaySecondaryButtonSound();

            //Update player prefs
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Sound, 1);
            //      Playerprefs save for refreshing properties, so that next scene can read the data, and apply correct stuff
            
            ZPlayerPrefs.Save();
        }
    }

}
