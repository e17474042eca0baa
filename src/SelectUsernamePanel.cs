/*
 * Drives the username registration panel. Start pre-fills the name from Google Play Games when
 * signed in and wires Confirm, Login and Cancel, each behind a punch tween. Confirm checks the
 * GameSparks connection and GDPR consent, asking for consent first when needed. It then disables
 * Confirm, shows a loading overlay, subscribes to onChangeCredentials and sends the name.
 * OnCredentialsChanged removes the overlay and either shows an error and re-enables Confirm, or
 * closes the panel. Cancel and Login close the panel too, by denying online play or opening
 * account sync.
 */
using DG.Tweening;
using GameSparks.Core;
using GooglePlayGames;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GSAuthentication;

public class SelectUsernamePanel : MonoBehaviour
{
    public TMP_InputField NameInputField;
    public TextMeshProUGUI ErrorMessage;

    public Button ConfirmButton;
    public Button LoginButton;
    public Button CancelButton;

    private GameObject _loadingGameObject;

    // Start is called before the first frame update
    void Start()
    {
        // Prefilled only for an authenticated Play Games user. Otherwise the field keeps its
        // prefab text.
        if(PlayGamesPlatform.Instance.IsAuthenticated())
        {
            NameInputField.text = PlayGamesPlatform.Instance.GetUserDisplayName();
        }

        ConfirmButton.onClick.AddListener(PunchAndTryRegisterUsername);
        LoginButton.onClick.AddListener(PunchAndOpenAccountWindow);
        CancelButton.onClick.AddListener(PunchAndCancelRegistration);
    }

    /// <summary>
    /// Removes the credentials handler if the panel goes away with a request in flight. Removing a
    /// handler that is not subscribed has no effect.
    /// </summary>
    private void OnDisable()
    {
        CustomEventDelegator.onChangeCredentials -= OnCredentialsChanged;
    }


    private void PunchAndCancelRegistration()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        CancelButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
            .SetEase(Ease.InBounce).SetLoops(0).onComplete = CancelUsernameRegistration;
    }

    private void CancelUsernameRegistration()
    {
        //Show confirmation popup.

        var modalScreen = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)),
            GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;

        if (modalScreen != null)
        {
            modalScreen.GetComponent<ModalScreenHandler>()
            .SetUpModal(ScriptLocalization.Are_you_sure, ScriptLocalization.Cancel_username_registration,
            () =>
            {
                // Confirming the cancel stores DenyOnlineGame=1 and saves it, then closes both the
                // modal and this panel.
                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.DenyOnlineGame, 1);
                ZPlayerPrefs.Save();
                modalScreen.GetComponent<ModalScreenHandler>().RemoveListeners();
                Destroy(modalScreen);
                Destroy(gameObject);

            },
            () =>
            {
                modalScreen.GetComponent<ModalScreenHandler>().RemoveListeners();
                Destroy(modalScreen);
            }, false, null, string.Empty, string.Empty);
        }

    }

    private void PunchAndOpenAccountWindow()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        LoginButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
            .SetEase(Ease.InBounce).SetLoops(0).onComplete = OpenAccountManagement;
    }
    private void OpenAccountManagement()
    {
        Instantiate(Resources.Load("Prefabs/AccountSyncPrefab", typeof(GameObject)),
            GameObject.FindGameObjectWithTag("UIContainer").transform);

        // Listeners are cleared before the panel is destroyed and replaced by the account sync
        // screen.
        ConfirmButton.onClick.RemoveAllListeners();
        LoginButton.onClick.RemoveAllListeners();

        Destroy(gameObject);
    }

    private void PunchAndTryRegisterUsername()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ConfirmButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
            .SetEase(Ease.InBounce).SetLoops(0).onComplete = TryRegisterUsername;
    }


    private void TryRegisterUsername()
    {

        // The not-connected modal is shown only when a PopupManager instance exists. Without one,
        // the flow goes on to the consent check.
        if(!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }

        // Consent is requested both when never answered and when previously refused.
        if (GameManager.GamesparksConsentUnanswered || !GameManager.GamesparksConsentGranted)
        {
            //We need to ask the user for consent for gamesparks registration. 

            GdprManager.ConsentQuestionAnswered += HandleConsentResult;
            // The handler is subscribed before asking, so whatever answer follows reaches
            // HandleConsentResult, which unsubscribes it.
            GdprManager.Instance.AskForConsent(GdprConsentController.ConsentTypes.GamesparksRegistration);

        }
        else
        {
            //Already got consent let's continue

            ContinueRegisterFlow();
        }


    }

    private void HandleConsentResult(bool consentgranted)
    {
        // Unsubscribed first so later consent answers elsewhere do not run this panel's flow
        // again.
        GdprManager.ConsentQuestionAnswered -= HandleConsentResult;
        GameManager.Instance.RefreshSavedGdprData();

        // Granting consent clears DenyOnlineGame and continues registration. Refusing sets it and
        // closes the panel.
        if (consentgranted)
        {
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.DenyOnlineGame, 0);
            ContinueRegisterFlow();
        }
        else
        {
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.DenyOnlineGame, 1);
            Destroy(gameObject);
        }
    }


    private void ContinueRegisterFlow()
    {
        // Confirm stays disabled until a response arrives, which stops duplicate requests. Every
        // non-success branch below re-enables it.
        ConfirmButton.interactable = false;
        _loadingGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
        // Subscribed before the request is sent, so the response always finds the handler.
        CustomEventDelegator.onChangeCredentials += OnCredentialsChanged;
        GSAuthentication.Instance.SetUserAndDisplayName(NameInputField.text);
    }

    private void OnCredentialsChanged(ResponseType responseType)
    {
        // Each request subscribes anew, so each response is handled once.
        CustomEventDelegator.onChangeCredentials -= OnCredentialsChanged;
        // Null-checked because the overlay may already have been destroyed.
        if (_loadingGameObject != null)
        {
            Destroy(_loadingGameObject);
        }

        switch (responseType)
        {

            case ResponseType.NameTaken:
                ErrorMessage.text = ScriptLocalization.Username_taken;
                ConfirmButton.interactable = true;
                break;
            case ResponseType.Timeout:
                ErrorMessage.text = ScriptLocalization.Connection_error_title;
                ConfirmButton.interactable = true;
                break;
            case ResponseType.Success:
                ConfirmButton.onClick.RemoveAllListeners();

                    // Only in the scene with build index 1 does success try to enter multiplayer.
                    // In other scenes the panel just closes.
                    if(SceneManager.GetActiveScene().buildIndex == 1)
                    {
                        StartMultiplayerIfDataReady();
                    }

                // The panel is destroyed on success whether or not the multiplayer menu loads.
                Destroy(gameObject);
                break;
            case ResponseType.UnknownError:
                ErrorMessage.text = "Something went wrong, please try again!";
                ConfirmButton.interactable = true;
                break;
            case ResponseType.PasswordMissmatch:
                ErrorMessage.text = ScriptLocalization.Wrong_credentials_title;
                ConfirmButton.interactable = true;
                break;
            default:
                ErrorMessage.text = "Found a bug, please contact support!";
                ConfirmButton.interactable = true;
                break;
        }
    }

    private void StartMultiplayerIfDataReady()
    {
        // When data is not ready nothing loads, and the panel still closes.
        if(!GameManager.DataReadyForMultiplayer)
        {
            return;
        }

        SceneManagement.LoadMultiplayerMenu();
    }

    /// <summary>
    /// Receives the field's whole current text. "ab" (length 2) shows the too-short message and
    /// disables Confirm. "abc" (length 3) clears the message and enables it.
    /// </summary>
    public void OnValueChanged(string text)
    {
        //Called everytime a char is added. Test against names shorter than 3 chars.

        if(text.Length < 3)
        {
            ErrorMessage.text = ScriptLocalization.Name_too_short;
            ConfirmButton.interactable = false;
            return;
        }

        ErrorMessage.text = string.Empty;
        ConfirmButton.interactable = true;

    }



}
