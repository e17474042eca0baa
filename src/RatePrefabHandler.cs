using UnityEngine;

public class RatePrefabHandler : MonoBehaviour
{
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
}
