/*
 * Hides the connecting text once GameManager reports that multiplayer has booted. It checks in
 * Start and then each frame until the text is hidden, after which Update returns at once.
 */
using UnityEngine;

public class ConnectingIndicator : MonoBehaviour {

    public TMPro.TextMeshProUGUI TextIndicator;

    private bool _indicatorInactive;

    void Start()
    {
        if (GameManager.MultiplayerModeBooted)
        {
            TextIndicator.gameObject.SetActive(false);
            _indicatorInactive = true;
        }
    }
    void Update () {
	    if (_indicatorInactive)
	        return;

        if (GameManager.MultiplayerModeBooted)
        {
            TextIndicator.gameObject.SetActive(false);
            _indicatorInactive = true;
        }
    }
}
