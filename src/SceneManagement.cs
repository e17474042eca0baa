/*
 * Static scene loader that records the current menu location in GameManager and loads scenes by
 * build index. The instance keeps the first copy alive across scene loads and destroys any later
 * copies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManagement : MonoBehaviour {
    
    /// <summary>
    /// The loads cast these values to ints, so their order must match the scene order in the build
    /// settings: SplashScreen is 0 and MainMenu is 1, through OptionsMenu at 6.
    /// </summary>
    private enum GameScenes {
        SplashScreen,
        MainMenu,
        SingleplayerGame,
        MultiplayerMenu,
        MultiplayerOverview,
        MultiplayerGame,
        OptionsMenu,
    }

    public static SceneManagement Instance;

    private void Start() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    public static void LoadMainMenu() {
        GameManager.CurrentGameLocation = GameManager.CurrentLocation.MainMenu;
        SceneManager.LoadScene((int)GameScenes.MainMenu);
    }

    /// <summary>
    /// StartGame and LoadMultiplayerQuizRound leave CurrentGameLocation unchanged.
    /// </summary>
    public static void StartGame() {
        SceneManager.LoadScene((int)GameScenes.SingleplayerGame);
    }

    public static void LoadMultiplayerMenu() {
        GameManager.CurrentGameLocation = GameManager.CurrentLocation.MultiplayerMainMenu;
        SceneManager.LoadScene((int)GameScenes.MultiplayerMenu);
    }

    public static void LoadMultiplayerMatchOverview() {
        GameManager.CurrentGameLocation = GameManager.CurrentLocation.MultiplayerOverview;
        SceneManager.LoadScene((int)GameScenes.MultiplayerOverview);
    }

    public static void LoadMultiplayerQuizRound() {
        SceneManager.LoadScene((int)GameScenes.MultiplayerGame);
    }

    public static void LoadOptionsMenu() {
        GameManager.CurrentGameLocation = GameManager.CurrentLocation.OptionsMenu;
        SceneManager.LoadScene((int)GameScenes.OptionsMenu);
    }
}
