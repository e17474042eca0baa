/*
 * Keeps its game object alive across scene loads, marking it with DontDestroyOnLoad on start.
 */
using UnityEngine;

public class HeyzapStarter : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void RegisterAdCallbacks()
    {

    }
}
