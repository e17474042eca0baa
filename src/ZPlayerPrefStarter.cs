/*
 * On Awake, initializes ZPlayerPrefs with a fixed password and salt.
 */
using UnityEngine;

public class ZPlayerPrefStarter : MonoBehaviour
{
    private void Awake()
    {
       ZPlayerPrefs.Initialize("PREFS_PASSWORD_PLACEHOLDER", "PREFS_SALT_PLACEHOLDER");
    }
}
