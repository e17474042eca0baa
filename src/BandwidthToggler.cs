/*
 * Keeps a UI Toggle in step with the stored low-bandwidth setting. On Start a stored 1 turns it
 * on; any other value, or no stored key, turns it off. Later changes are written back as 1 or 0,
 * saved, and copied into GameManager.LowBandwidthMode.
 */
using UnityEngine;
using UnityEngine.UI;

public class BandwidthToggler : MonoBehaviour
{

    private Toggle _bandwidthToggle;

    // Start is called before the first frame update
    private void Start()
    {
        _bandwidthToggle = GetComponent<Toggle>();

        int activateLowMode = 0;

        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.LowBandwidth))
        {
            activateLowMode = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.LowBandwidth);
        }


        if (activateLowMode == 1)
        {
            _bandwidthToggle.isOn = true;
        }
        else
        {
            _bandwidthToggle.isOn = false;
        }

        // The listener is added only after isOn is set from storage, so that first assignment
        // plays no sound and writes nothing back.
        _bandwidthToggle.onValueChanged.AddListener(BandwidthToggled);

    }

    private void BandwidthToggled(bool activateLowBandwidth)
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();

        if (activateLowBandwidth == true)
        {
              PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.LowBandwidth, 1);
              ZPlayerPrefs.Save();
              GameManager.LowBandwidthMode = true;

        }
        else
        {
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.LowBandwidth, 0);
              ZPlayerPrefs.Save();
              GameManager.LowBandwidthMode = false;

        }
    }
}
