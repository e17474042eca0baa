using UnityEngine;

/// <summary>
/// The account linking window; each account panel closes back to the overview, and the whole
/// window closes itself.
/// </summary>
public class AccountSyncController : MonoBehaviour
{
    public static AccountSyncController Instance;

    public GameObject GamesparksContainer;
    public GameObject GoogleContainer;
    public GameObject TwitchContainer;

    private void Awake()
    {
        Instance = this;
    }

    public void CloseAccountWindow()
    {
        Destroy(gameObject);
    }

    public void CloseGamesparksContainer()
    {
        GamesparksContainer.SetActive(false);
    }

    public void CloseGoogleContainer()
    {
        GoogleContainer.SetActive(false);
    }

    public void CloseTwitchContainer()
    {
        TwitchContainer.SetActive(false);
    }
}
