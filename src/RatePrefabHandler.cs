/*
 * An alert adapter that shows and dismisses itself by switching its GameObject on and off. While
 * it is active it sets the game location to BlockedButton, and it puts the previous location back
 * when disabled.
 */
using UnityEngine;

public class RatePrefabHandler : MonoBehaviour, PaperPlaneTools.IAlertPlatformAdapter
{
    /// <summary>
    /// Location saved in OnEnable so that OnDisable can restore it.
    /// </summary>
    GameManager.CurrentLocation _currentLocation;
    void OnEnable()
    {
        _currentLocation = GameManager.CurrentGameLocation;
        GameManager.CurrentGameLocation = GameManager.CurrentLocation.BlockedButton;
    }
    void OnDisable()
    {
        GameManager.CurrentGameLocation = _currentLocation;
    }
    public void Show()
    {
        gameObject.SetActive(true);
    }
    public void Dismiss()
    {
        gameObject.SetActive(false);
    }
}
