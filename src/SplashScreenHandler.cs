/*
 * On start, shows the language picker if no language is stored, and otherwise moves straight on.
 * LoadGameScene then checks the GDPR gate and either opens it or shows the loading view and loads
 * scene 1. Instance is assigned only while it is still null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenHandler : MonoBehaviour
{
    public GameObject LanguageSelectGameObject;
    public GameObject LoadingGameObject;
    public GameObject GdprGameObject;
    public static SplashScreenHandler Instance;
    private bool _gdprGatePassed;

    private void Start()
    {
        if (Instance == null) Instance = this;
        if (!PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Language))
        {
            LoadingGameObject.SetActive(false);
            LanguageSelectGameObject.SetActive(true);
        }
        else
        {
            LoadGameScene();
        }

    }

    /// <summary>
    /// Hides the language picker first, so this works both when called from Start and when called
    /// later.
    /// </summary>
    public void LoadGameScene()
    {
        LanguageSelectGameObject.SetActive(false);
        _gdprGatePassed = GdprPrefsManager.IsGdprGatePassed();
        if (!_gdprGatePassed)
        {
            OpenGdprGate();
        }
        else
        {
            LoadingGameObject.SetActive(true);
            // Loads by build index, so the game scene must stay at index 1 in the build settings.
            SceneManager.LoadScene(1);
        }
    }

    private void OpenGdprGate()
    {
        LoadingGameObject.SetActive(false);
        GdprGameObject.SetActive(true);
        // Shows the GDPR view and starts its age gate through GdprGateController.
        GdprGameObject.GetComponent<GdprGateController>().StartAgeGate();
    }
}
