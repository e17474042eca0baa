/*
 * Runs an account panel that lets the player log in, register, set a first password or change an
 * existing one, all through GameSparks requests. OnEnable reads the stored credential keys to pick
 * a ValidationType, shows the matching UI groups and wires the one context-sensitive button to a
 * Punch handler; in login mode the toggle can switch to register. Update re-checks the inputs
 * every frame under the current mode and enables the button only when every rule passes. Each
 * Punch handler plays a sound and a punch-scale tween whose completion sends the request.
 * Callbacks then persist credentials and close the window, or show a PopupManager modal and
 * re-enable the button.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;
using System;
using DG.Tweening;

public class GamesparksAccountController : MonoBehaviour
{
    /// <summary>
    /// UI groups that OnEnable and SwitchLoginMode turn on to build each mode's layout;
    /// CloseGamesparksWindow turns off the username, password, confirm and has-username groups.
    /// </summary>
    [SerializeField] public GameObject NewUsernameGameObject;
    [SerializeField] public GameObject PasswordGameObject;
    [SerializeField] public GameObject ConfirmPasswordGameObject;
    [SerializeField] public GameObject OldPasswordGameObject;
    [SerializeField] public GameObject HasUsernameGameObject;
    [SerializeField] public GameObject ToggleGameObject;

    /// <summary>
    /// Inputs read every frame by Update for validation and read once by the request methods at
    /// send time.
    /// </summary>
    [SerializeField] public TMP_InputField UsernameInputField;
    [SerializeField] public TMP_InputField OldPasswordInputField;
    [SerializeField] public TMP_InputField PasswordInputField;
    [SerializeField] public TMP_InputField ConfirmPasswordInputField;
    /// <summary>
    /// Error labels that Update fills with a localized message when a non-empty field fails, and
    /// clears once that check passes.
    /// </summary>
    [SerializeField] public TextMeshProUGUI PasswordError;
    [SerializeField] public TextMeshProUGUI ConfirmPasswordError;
    [SerializeField] public TextMeshProUGUI UsernameError;
    /// <summary>
    /// Label of the single action button, relabelled per mode (Set Password, Change Password,
    /// Login, Register).
    /// </summary>
    [SerializeField] public TextMeshProUGUI ContextSensitiveButtonText;
    [SerializeField] public TextMeshProUGUI UsernameText;

    /// <summary>
    /// The one action button for every mode; it carries exactly one click handler for the current
    /// mode, and its interactable flag is driven both by Update and by the request methods.
    /// </summary>
    [SerializeField] public Button ContextSensitiveButton;
    [SerializeField] public Button CancelButton;
    /// <summary>
    /// Gets a listener only in login mode, where it flips between login and register through
    /// SwitchLoginMode.
    /// </summary>
    [SerializeField] public Toggle NewAccounToggle;

    /// <summary>
    /// Selects both the validation rules Update applies and which request the action button ends up
    /// sending.
    /// </summary>
    private enum ValidationType
    {
        RegisterUser, SetPassword, ChangePassword, LoginUser
    }

    /// <summary>
    /// Set on every path through OnEnable and changed afterwards only by SwitchLoginMode.
    /// </summary>
    private ValidationType _validationType;
    /// <summary>
    /// Player-chosen password loaded from preferences; while it is empty, a stored account opens in
    /// set-password mode instead of change-password mode.
    /// </summary>
    private string _currentPass = string.Empty;
    /// <summary>
    /// Stored generated password, sent as the old password by SetPassword so the player replaces it
    /// without ever typing it.
    /// </summary>
    private string _generatedPass = string.Empty;
    /// <summary>
    /// Loading overlay created before a request is sent and destroyed in that request's callbacks;
    /// RegisterNewUser creates none.
    /// </summary>
    private GameObject _loadingScreenGameObject;

    /// <summary>
    /// Picks the mode from stored keys. Username plus only a generated password gives SetPassword.
    /// Username plus a player password gives ChangePassword. No username, or a username with
    /// neither password key, gives LoginUser.
    /// </summary>
    private void OnEnable()
    {
        // The handlers of an earlier enable are removed first, so one tap runs one handler.
        ContextSensitiveButton.onClick.RemoveAllListeners();
        NewAccounToggle.onValueChanged.RemoveAllListeners();
        CancelButton.onClick.RemoveAllListeners();
        // A username alone is not enough; at least one password key must also exist for the panel
        // to treat this as a known account.
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Username) &&
            (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Password) ||
             PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.GeneratedPassword)))
        {
            if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Password))
            {
                _currentPass = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Password);
            }
            if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.GeneratedPassword))
            {
                _generatedPass = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.GeneratedPassword);
            }

            // Shows the stored username read-only; no username input is shown in either
            // stored-account mode.
            UsernameText.text = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Username);
            HasUsernameGameObject.SetActive(true);

            // Only a generated password is known here, so no old-password field is shown;
            // SetPassword supplies _generatedPass itself.
            if (_currentPass.Equals(string.Empty))
            {
                PasswordGameObject.SetActive(true);
                ConfirmPasswordGameObject.SetActive(true);
                ContextSensitiveButtonText.text = ScriptLocalization.Set_Password;
                ContextSensitiveButton.onClick.AddListener(PunchAndSetPassword);
                _validationType = ValidationType.SetPassword;
            }
            else
            {
                // Change mode adds the old-password field, because ChangePassword sends whatever
                // is typed there as the old password.
                PasswordGameObject.SetActive(true);
                ConfirmPasswordGameObject.SetActive(true);
                OldPasswordGameObject.SetActive(true);
                ContextSensitiveButtonText.text = ScriptLocalization.Change_Password;
                ContextSensitiveButton.onClick.AddListener(PunchAndChangePassword);
                _validationType = ValidationType.ChangePassword;
            }
        }
        else
        {
            // Login layout: username, password and the new-account toggle; the confirm field stays
            // hidden until the toggle switches to register.
            NewUsernameGameObject.SetActive(true);
            PasswordGameObject.SetActive(true);
            ToggleGameObject.SetActive(true);
            ContextSensitiveButtonText.text = ScriptLocalization.Login;
            ContextSensitiveButton.onClick.AddListener(PunchAndLoginUser);
            NewAccounToggle.onValueChanged.AddListener(SwitchLoginMode);
            _validationType = ValidationType.LoginUser;
        }
        // Cancel is wired in every mode, after the mode-specific setup.
        CancelButton.onClick.AddListener(PunchAndClose);
    }

    /// <summary>
    /// The window closes only when the punch tween completes, about 0.4 s later, so the shrink
    /// animation plays first.
    /// </summary>
    private void PunchAndClose()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // DOPunchScale with a negative punch briefly shrinks the button (0.4 s, vibrato 7,
        // elasticity 0.3); the same call precedes every action in this class.
        CancelButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = CloseGamesparksWindow;
    }

    /// <summary>
    /// Hides the panel's groups so the next OnEnable rebuilds the layout from its own SetActive
    /// calls, then asks AccountSyncController to close the container.
    /// </summary>
    private void CloseGamesparksWindow()
    {
        NewUsernameGameObject.SetActive(false);
        PasswordGameObject.SetActive(false);
        ConfirmPasswordGameObject.SetActive(false);
        HasUsernameGameObject.SetActive(false);
        AccountSyncController.Instance.CloseGamesparksContainer();
    }

    /// <summary>
    /// Each mode checks its rules in order and returns at the first failure with the button
    /// disabled, so later fields are not judged yet. An error shows only when the failing field is
    /// non-empty, so an untouched form shows no errors.
    /// </summary>
    private void Update()
    {
        switch (_validationType)
        {
            case ValidationType.RegisterUser:
                // Usernames need at least 3 characters: "ab" shows Name_too_short and disables the
                // button, "abc" passes on to the password check.
                if (UsernameInputField.text.Length < 3)
                {
                    if (UsernameInputField.text.Length > 0)
                    {
                        UsernameError.text = ScriptLocalization.Name_too_short;
                    }
                    ContextSensitiveButton.interactable = false;
                    return;
                }
                UsernameError.text = string.Empty;

                // Passwords need at least 6 characters: "abc12" (5) fails, "abc123" passes on to
                // the confirm check.
                if (PasswordInputField.text.Length < 6)
                {
                    if (PasswordInputField.text.Length > 0)
                    {
                        PasswordError.text = ScriptLocalization.Password_too_short;
                    }
                    ContextSensitiveButton.interactable = false;
                    return;
                }
                PasswordError.text = string.Empty;

                // Ordinal, case-sensitive comparison, so "Secret1" and "secret1" count as not
                // matching.
                if (!PasswordInputField.text.Equals(ConfirmPasswordInputField.text))
                {
                    if (ConfirmPasswordInputField.text.Length > 0)
                    {
                        ConfirmPasswordError.text = ScriptLocalization.Passwords_not_matching;
                    }
                    ContextSensitiveButton.interactable = false;
                    return;
                }
                ConfirmPasswordError.text = string.Empty;
                ContextSensitiveButton.interactable = true;
                break;

            // Same password rules as register, minus the username check, since the username is
            // already stored.
            case ValidationType.SetPassword:
                if (PasswordInputField.text.Length < 6)
                {
                    if (PasswordInputField.text.Length > 0)
                    {
                        PasswordError.text = ScriptLocalization.Password_too_short;
                    }
                    ContextSensitiveButton.interactable = false;
                    return;
                }
                PasswordError.text = string.Empty;

                if (!PasswordInputField.text.Equals(ConfirmPasswordInputField.text))
                {
                    if (ConfirmPasswordInputField.text.Length > 0)
                    {
                        ConfirmPasswordError.text = ScriptLocalization.Passwords_not_matching;
                    }
                    ContextSensitiveButton.interactable = false;
                    return;
                }
                ConfirmPasswordError.text = string.Empty;
                ContextSensitiveButton.interactable = true;
                break;

            // Only the new password and its confirmation are checked; the old-password field is
            // not, and a wrong old password comes back as UNRECOGNISED in ChangePassword.
            case ValidationType.ChangePassword:
                if (PasswordInputField.text.Length < 6)
                {
                    if (PasswordInputField.text.Length > 0)
                    {
                        PasswordError.text = ScriptLocalization.Password_too_short;
                    }
                    ContextSensitiveButton.interactable = false;
                    return;
                }
                PasswordError.text = string.Empty;

                if (!PasswordInputField.text.Equals(ConfirmPasswordInputField.text))
                {
                    if (ConfirmPasswordInputField.text.Length > 0)
                    {
                        ConfirmPasswordError.text = ScriptLocalization.Passwords_not_matching;
                    }
                    ContextSensitiveButton.interactable = false;
                    return;
                }
                ConfirmPasswordError.text = string.Empty;
                ContextSensitiveButton.interactable = true;
                break;

            // No confirm check, because the confirm field is hidden while logging in.
            case ValidationType.LoginUser:
                if (UsernameInputField.text.Length < 3)
                {
                    if (UsernameInputField.text.Length > 0)
                    {
                        UsernameError.text = ScriptLocalization.Name_too_short;
                    }
                    ContextSensitiveButton.interactable = false;
                    return;
                }
                UsernameError.text = string.Empty;

                if (PasswordInputField.text.Length < 6)
                {
                    if (PasswordInputField.text.Length > 0)
                    {
                        PasswordError.text = ScriptLocalization.Password_too_short;
                    }
                    ContextSensitiveButton.interactable = false;
                    return;
                }
                PasswordError.text = string.Empty;
                ContextSensitiveButton.interactable = true;
                break;

            // Any value outside the four modes keeps the button disabled.
            default:
                ContextSensitiveButton.interactable = false;
                break;
        }
    }

    #region PasswordChange

    /// <summary>
    /// Runs ChangePassword once the punch tween completes.
    /// </summary>
    private void PunchAndChangePassword()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ContextSensitiveButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = ChangePassword;
    }

    /// <summary>
    /// Without a GameSparks session the request is skipped and NotConnected is shown; this early
    /// return happens only when a PopupManager instance exists.
    /// </summary>
    private void ChangePassword()
    {
        if (!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }
        // Disabled while the request is out so extra taps cannot send it again; every failure
        // branch turns it back on, while success closes the window instead.
        ContextSensitiveButton.interactable = false;
        _loadingScreenGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), gameObject.transform) as GameObject;
        // Texts are captured before sending so the callback stores exactly the password that was
        // sent, even if the fields are edited meanwhile.
        var password = PasswordInputField.text;
        var oldPassword = OldPasswordInputField.text;
        // 6000 ms response limit. A failure can arrive through either callback, so both check
        // DETAILS == UNRECOGNISED, which shows OldPasswordWrong; any other failure is shown as
        // ConnectionTimeout.
        new ChangeUserDetailsRequest().SetMaxResponseTimeInMillis(6000).SetNewPassword(password).SetOldPassword(oldPassword).Send(response =>
        {
            if (_loadingScreenGameObject != null)
            {
                Destroy(_loadingScreenGameObject);
            }
            // On success the new password replaces the stored one, and ZPlayerPrefs.Save writes it
            // before the window closes.
            if (!response.HasErrors)
            {
                PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Password, password);
                ZPlayerPrefs.Save();
                AccountSyncController.Instance.CloseAccountWindow();
            }
            else if (response.Errors.ContainsKey("DETAILS") && response.Errors.GetString("DETAILS").Equals("UNRECOGNISED"))
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.OldPasswordWrong);
                }
                ContextSensitiveButton.interactable = true;
            }
            else
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                ContextSensitiveButton.interactable = true;
            }
        }, error =>
        {
            // Mirrors the failure handling of the response callback: overlay removed, same modal
            // choice, button re-enabled.
            if (_loadingScreenGameObject != null)
            {
                Destroy(_loadingScreenGameObject);
            }
            if (error.Errors.ContainsKey("DETAILS") && error.Errors.GetString("DETAILS").Equals("UNRECOGNISED"))
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.OldPasswordWrong);
                }
                ContextSensitiveButton.interactable = true;
            }
            else
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                ContextSensitiveButton.interactable = true;
            }
        });
    }
    #endregion

    #region PasswordSet

    /// <summary>
    /// Runs SetPassword once the punch tween completes.
    /// </summary>
    private void PunchAndSetPassword()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ContextSensitiveButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = SetPassword;
    }

    /// <summary>
    /// Same session guard and overlay handling as ChangePassword. The old password sent is
    /// _generatedPass instead of typed text.
    /// </summary>
    private void SetPassword()
    {
        if (!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }
        ContextSensitiveButton.interactable = false;
        _loadingScreenGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), gameObject.transform) as GameObject;
        var password = PasswordInputField.text;
        // Every failure here, whatever its details, is shown as ConnectionTimeout.
        new ChangeUserDetailsRequest().SetMaxResponseTimeInMillis(6000).SetOldPassword(_generatedPass).SetNewPassword(password).Send(response =>
        {
            if (_loadingScreenGameObject != null)
            {
                Destroy(_loadingScreenGameObject);
            }
            if (!response.HasErrors)
            {
                // Once the Password key is stored, the next OnEnable finds a non-empty
                // _currentPass and opens in change-password mode.
                PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Password, password);
                ZPlayerPrefs.Save();
                AccountSyncController.Instance.CloseAccountWindow();
            }
            else
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                ContextSensitiveButton.interactable = true;
            }

        }, error =>
        {
            if (_loadingScreenGameObject != null)
            {
                Destroy(_loadingScreenGameObject);
            }
            if (PopupManager.Instance != null)
            {
                PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
            }
            ContextSensitiveButton.interactable = true;
        });
    }
    #endregion

    #region UserLogin
    /// <summary>
    /// Toggle on switches to register, off switches back to login. In each direction the button's
    /// listener is removed before the new one is added, so it keeps exactly one handler, and the
    /// mode change makes Update apply the matching rules from the next frame on.
    /// </summary>
    private void SwitchLoginMode(bool newAccount)
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        if (newAccount)
        {
            ConfirmPasswordGameObject.SetActive(true);
            ContextSensitiveButtonText.text = ScriptLocalization.Register;
            ContextSensitiveButton.onClick.RemoveAllListeners();
            ContextSensitiveButton.onClick.AddListener(PunchAndRegisterNewUser);
            _validationType = ValidationType.RegisterUser;
        }
        else
        {
            ConfirmPasswordGameObject.SetActive(false);
            ContextSensitiveButtonText.text = ScriptLocalization.Login;
            ContextSensitiveButton.onClick.RemoveAllListeners();
            ContextSensitiveButton.onClick.AddListener(PunchAndLoginUser);
            _validationType = ValidationType.LoginUser;
        }
    }

    /// <summary>
    /// Runs LoginExistingUser once the punch tween completes.
    /// </summary>
    private void PunchAndLoginUser()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ContextSensitiveButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = LoginExistingUser;
    }

    /// <summary>
    /// Signs in with the typed username and password under the same session guard, button lock and
    /// overlay as the other requests.
    /// </summary>
    private void LoginExistingUser()
    {
        if (!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }
        ContextSensitiveButton.interactable = false;
        _loadingScreenGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), gameObject.transform) as GameObject;
        var username = UsernameInputField.text;
        var password = PasswordInputField.text;
        new AuthenticationRequest().SetUserName(username).SetPassword(password).SetMaxResponseTimeInMillis(6000).Send((response) =>
        {
            if (_loadingScreenGameObject != null)
            {
                Destroy(_loadingScreenGameObject);
            }
            // On success the credentials and the UsernamePasswordSet flag are saved before
            // GSAuthentication is updated with the returned user id.
            if (!response.HasErrors)
            {
                PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Username, username);
                PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Password, password);
                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.UsernamePasswordSet, 1);
                ZPlayerPrefs.Save();
                GSAuthentication.AccountId = response.UserId;
                GSAuthentication.UserSelectedUsername = true;

                // The server reports the player's cloud save in ScriptData "playerData"; the exact
                // string "nosave" marks that none exists, and anything else is treated as save
                // JSON.
                var jsonSave = response.ScriptData.GetString("playerData");

                if (jsonSave.Equals("nosave"))
                {
                    // The question modal is parented under the object tagged UIContainer, not
                    // under this panel.
                    var modal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                    if (modal != null)
                    {
                        // Asks whether to start cloud saving. Yes sets Cloudsave to 1, serializes
                        // the current game state and sends it as a durable CloudSave event; the
                        // account window and modal close whether that send succeeds or fails.
                        modal.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Use_Cloud_Save + "?",
                            ScriptLocalization.Cloud_Save_Question,
                            () =>
                            {
                                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave, 1);
                                ZPlayerPrefs.Save();
                                var saveString = GamesparksSavegameSerializer.GetSerializedSavegame(GameManager.CurrentGameState);
                                new LogEventRequest()
                                    .SetEventKey("CloudSave")
                                    .SetEventAttribute("data", saveString)
                                    .SetDurable(true)
                                    .Send((resp) =>
                                    {
                                        AccountSyncController.Instance.CloseAccountWindow();
                                        // Listeners are removed before the modal is destroyed, in
                                        // every one of its close paths.
                                        modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                                        Destroy(modal);
                                    },
                                    err =>
                                    {
                                        AccountSyncController.Instance.CloseAccountWindow();
                                        modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                                        Destroy(modal);
                                    });
                            },
                            () =>
                            {
                                // Declining stores Cloudsave as 0 and closes without uploading
                                // anything.
                                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave, 0);
                                ZPlayerPrefs.Save();
                                AccountSyncController.Instance.CloseAccountWindow();
                                modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                                Destroy(modal);

                            }, false, null, string.Empty, string.Empty);
                    }
                }
                else
                {
                    // A save exists, so the modal asks whether to load it.
                    var modal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                    if (modal != null)
                    {
                        // Yes parses the JSON and applies it to the current game state. No uploads
                        // the local state as a CloudSave event instead. Both answers set Cloudsave
                        // to 1.
                        modal.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Load_Cloud_Save_, ScriptLocalization.Load_Cloud_Save_Question,
                            () =>
                            {
                                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave, 1);
                                ZPlayerPrefs.Save();
                                var node = JSON.Parse(jsonSave);
                                GameManager.CurrentGameState.ApplyCloudSave(node, true);
                                AccountSyncController.Instance.CloseAccountWindow();
                                modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                                Destroy(modal);
                            },
                            () =>
                            {
                                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave, 1);
                                ZPlayerPrefs.Save();
                                var saveString = GamesparksSavegameSerializer.GetSerializedSavegame(GameManager.CurrentGameState);
                                new LogEventRequest()
                                    .SetEventKey("CloudSave")
                                    .SetEventAttribute("data", saveString)
                                    .SetDurable(true)
                                    .Send((resp) =>
                                    {
                                        AccountSyncController.Instance.CloseAccountWindow();
                                        modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                                        Destroy(modal);
                                    },
                                    err =>
                                    {
                                        AccountSyncController.Instance.CloseAccountWindow();
                                        modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                                        Destroy(modal);
                                    });
                            }, false, null, string.Empty, string.Empty);
                    }
                }
            }
            else if (response.Errors.ContainsKey("DETAILS") && response.Errors.GetString("DETAILS").Equals("UNRECOGNISED"))
            {
                // Failure mapping for login: DETAILS UNRECOGNISED shows WrongCredentials, LOCKED
                // (checked next) shows AccountLocked, and anything else shows ConnectionTimeout;
                // each re-enables the button.
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.WrongCredentials);
                }
                ContextSensitiveButton.interactable = true;
            }
            else if (response.Errors.ContainsKey("DETAILS") && response.Errors.GetString("DETAILS").Equals("LOCKED"))
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.AccountLocked);
                }
                ContextSensitiveButton.interactable = true;
            }
            else
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                ContextSensitiveButton.interactable = true;
            }
        }, error =>
        {
            // The error callback applies the same three-way mapping after removing the overlay.
            if (_loadingScreenGameObject != null)
            {
                Destroy(_loadingScreenGameObject);
            }
            if (error.Errors.ContainsKey("DETAILS") && error.Errors.GetString("DETAILS").Equals("UNRECOGNISED"))
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.WrongCredentials);
                }
                ContextSensitiveButton.interactable = true;
            }
            else if (error.Errors.ContainsKey("DETAILS") && error.Errors.GetString("DETAILS").Equals("LOCKED"))
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.AccountLocked);
                }
                ContextSensitiveButton.interactable = true;
            }
            else
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                ContextSensitiveButton.interactable = true;
            }
        });
    }

    #endregion

    #region Register

    /// <summary>
    /// Runs RegisterNewUser once the punch tween completes.
    /// </summary>
    private void PunchAndRegisterNewUser()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ContextSensitiveButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = RegisterNewUser;
    }

    /// <summary>
    /// Registers by attaching credentials to the player already signed in (GS.Authenticated is
    /// required), not by creating a separate account. No loading overlay is shown during this
    /// request.
    /// </summary>
    private void RegisterNewUser()
    {
        if (!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }
        ContextSensitiveButton.interactable = false;
        var username = UsernameInputField.text;
        var password = PasswordInputField.text;
        // The username doubles as display name, and no old password is sent.
        new ChangeUserDetailsRequest().SetUserName(username).SetDisplayName(username).SetMaxResponseTimeInMillis(6000).SetNewPassword(password).Send((response) =>
        {
            if (!response.HasErrors)
            {
                // On success the typed username and password become the stored account, so the
                // next OnEnable opens in change-password mode. After that the rank is uploaded and
                // the window is closed.
                PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Username, username);
                PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Password, password);
                ZPlayerPrefs.Save();
                GSAuthentication.UserSelectedUsername = true;
                GSAuthentication.Instance.UploadRank();
                AccountSyncController.Instance.CloseAccountWindow();
            }
            else if (response.Errors.ContainsKey("USERNAME") && response.Errors.GetString("USERNAME").Equals("TAKEN"))
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.UsernameTaken);
                }
                ContextSensitiveButton.interactable = true;
            }
            else
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                ContextSensitiveButton.interactable = true;
            }
        }, error =>
        {
            // The error callback checks the same USERNAME TAKEN case, and every branch re-enables
            // the button.
            if (error.Errors.ContainsKey("USERNAME") && error.Errors.GetString("USERNAME").Equals("TAKEN"))
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.UsernameTaken);
                }
                ContextSensitiveButton.interactable = true;
            }
            else
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                ContextSensitiveButton.interactable = true;
            }
        });
    }
    #endregion
}
