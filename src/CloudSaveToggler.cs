/*
 * Ties a UI Toggle to the stored cloud-save permission. On Start a stored 1 shows it on; any other
 * value, or no key, shows it off. Each later change plays the click sound, stores 1 or 0 and
 * saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloudSaveToggler : MonoBehaviour
{
    private Toggle _cloudToggle;

    // Start is called before the first frame update
    private void Start()
    {
        _cloudToggle = GetComponent<Toggle>();

        int cloudSaveAllowed = 0;

        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Cloudsave))
        {
            cloudSaveAllowed = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave);
        }


        if (cloudSaveAllowed == 1)
        {
            _cloudToggle.isOn = true;
        }
        else
        {
            _cloudToggle.isOn = false;
        }

        // Subscribing after isOn is set keeps the startup assignment from triggering CloudToggled.
        _cloudToggle.onValueChanged.AddListener(CloudToggled);

    }

    private void CloudToggled(bool activateCloud)
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();

        if (activateCloud == true)
        {

              PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave, 1);
              ZPlayerPrefs.Save();
        }
        else
        {
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave, 0);
              ZPlayerPrefs.Save();
        }
    }
}
