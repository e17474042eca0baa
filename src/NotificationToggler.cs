/*
 * Binds a UI Toggle to the stored notification setting. Notifications default to on when no key
 * exists: only a stored value other than 1 shows the toggle off. Turning it on stores 1 and
 * schedules the basic notifications through GSAuthentication. Turning it off stores 0 and cancels
 * all pending Android notifications.
 */
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.UI;

public class NotificationToggler : MonoBehaviour
{

    private Toggle _notificationToggle;

    // Start is called before the first frame update
    private void Start()
    {
        _notificationToggle = GetComponent<Toggle>();

        int activateNotifications = 1;

        if(PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Notifications))
        {
            activateNotifications = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Notifications);
        }

        

        if(activateNotifications == 1)
        {
            _notificationToggle.isOn = true;
        }
        else
        {
            _notificationToggle.isOn = false;
        }

        // Added after isOn is set, so the initial state neither schedules nor cancels
        // notifications.
        _notificationToggle.onValueChanged.AddListener(NotificationToggled);

    }

    private void NotificationToggled(bool activateNotifications)
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();

        if(activateNotifications == true)
        {
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Notifications, 1);
            ZPlayerPrefs.Save();
            GSAuthentication.Instance.ScheduleBasicNotifications();

        }
        else
        {
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Notifications, 0);
            ZPlayerPrefs.Save();
            NotificationManager.CancelAll();
        }
    }
}
