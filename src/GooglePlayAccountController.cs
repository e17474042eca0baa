/*
 * Drives a panel that links and unlinks the player's Google Play Games account with a GameSparks
 * backend account. Start reads the stored GoogleSynced preference to set the initial state and
 * wires the three buttons. Each button plays a sound and a punch tween before its action runs.
 * Linking signs in to Play Games if needed, then sends the server auth code in a
 * GooglePlayConnectRequest and stores the result. The sign-in step runs a coroutine that acts as a
 * 30 s timeout, which the login callback cancels. Unlinking sends a SocialDisconnectRequest and
 * clears local state on success or on a NOT_CONNECTED reply. The _synced flag, the button states
 * and one loading overlay are shared by all these callbacks.
 */
using DG.Tweening;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using I2.Loc;
using MovementEffects;
using SimpleJSON;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GooglePlayAccountController : MonoBehaviour {
    
    public TextMeshProUGUI AccountSynced;

    public TextMeshProUGUI AccountName;

    public Button SyncWithGoogleButton;

    public Button DesyncGoogleAccountButton;

    public Button CancelButton;

    /// <summary>
    /// Mirrors what the panel shows. It is set by SetAsSynced, SetAsDesynced and the disconnect
    /// callbacks. SyncWithGoogle and DesyncAccount check it, so a tap that no longer fits the state
    /// only resets the buttons.
    /// </summary>
    private bool _synced;

    /// <summary>
    /// Handle of the timeout coroutine started by SyncWithGoogle. LoginCallbackFunction kills it so
    /// the timeout's error path does not also run once sign-in answers.
    /// </summary>
    private CoroutineHandle _googleCoroutine;
    /// <summary>
    /// Loading overlay created at the start of a sync or desync. Every exit path destroys it if it
    /// still exists, and each new request overwrites the reference.
    /// </summary>
    GameObject _loadingScreenGameObject;

    /// <summary>
    /// A missing GoogleSynced key counts as not synced, as does any stored value other than 1.
    /// </summary>
    void Start() {
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced)
            && PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced) == 1) {
            GoogleAlreadySynced();
        }
        else {
            GoogleNotSynced();
        }

        SyncWithGoogleButton.onClick.AddListener(PunchAndSync);
        DesyncGoogleAccountButton.onClick.AddListener(PunchAndDesync);
        CancelButton.onClick.AddListener(PunchAndClose);
    }

    /// <summary>
    /// Closes the container only after the 0.4 s punch tween completes, so the button feedback
    /// plays first.
    /// </summary>
    private void PunchAndClose() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        CancelButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7)
               .SetEase(Ease.OutBack).SetLoops(0)
               .onComplete = AccountSyncController.Instance.CloseGoogleContainer;
    }

    /// <summary>
    /// Linked layout: only the desync button can be pressed.
    /// </summary>
    private void GoogleAlreadySynced() {
        SetAsSynced();
        SyncWithGoogleButton.interactable = false;
        DesyncGoogleAccountButton.interactable = true;
    }

    /// <summary>
    /// Unlinked layout: only the sync button can be pressed.
    /// </summary>
    private void GoogleNotSynced() {
        SetAsDesynced();
        SyncWithGoogleButton.interactable = true;
        DesyncGoogleAccountButton.interactable = false;
    }

    private void PunchAndSync() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // Sync starts only when the 0.4 s punch finishes; the button is disabled at once, so a
        // second tap cannot start a second sync.
        SyncWithGoogleButton.interactable = false;
        SyncWithGoogleButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7)
               .SetEase(Ease.OutBack).SetLoops(0)
               .onComplete = () => {
                   SyncWithGoogle();
               };
    }

    /// <summary>
    /// Runs after the sync punch. If the panel already counts as linked, it only restores the
    /// linked button states. Otherwise it shows the overlay. If Play Games is not signed in, it
    /// starts the login, whose callback continues the flow; if it is, it goes straight to
    /// TryActualSyncProcess.
    /// </summary>
    private void SyncWithGoogle() {

        if (_synced) {
            SyncWithGoogleButton.interactable = false;
            DesyncGoogleAccountButton.interactable = true;
            return;
        }
        
        SyncWithGoogleButton.interactable = false;

        // The overlay is parented to this panel, so Unity removes it along with the panel.
        _loadingScreenGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), this.gameObject.transform) as GameObject;

        if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
            _googleCoroutine = Timing.RunCoroutine(AuthenticateWithPlayGames());
            return;
        }

        TryActualSyncProcess();
    }

    /// <summary>
    /// Links the signed-in Play Games account to the backend. It ends early with an error modal
    /// when no server auth code is available, because the connect request carries that code.
    /// </summary>
    private void TryActualSyncProcess() {
        string authCode = PlayGamesPlatform.Instance.GetServerAuthCode();
        string displayName = PlayGamesPlatform.Instance.GetUserDisplayName();

        // A non-empty, locally chosen username takes precedence over the Play Games display name
        // as the name sent to the backend.
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Username)
            && !PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Username).Equals(string.Empty)) {
            displayName = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Username);
        }

        if (authCode == null || authCode.Equals(string.Empty)) {

            if (_loadingScreenGameObject != null) {
                Destroy(_loadingScreenGameObject);
            }

            if (PopupManager.Instance != null) {
                PopupManager.Instance.DisplayModal(PopupManager.ModalType.GooglePlayError);
            }

            return;
        }

        new GooglePlayConnectRequest()
                .SetCode(authCode)
                .SetRedirectUri("http://www.gamesparks.com/oauth2callback")
                .SetDisplayName(displayName)
                .SetSwitchIfPossible(true)
                .Send((response) => {
                    if (_loadingScreenGameObject != null) {
                        Destroy(_loadingScreenGameObject);
                    }

                    if (!response.HasErrors) {
                        // The pwset flag is read as a nullable bool. Only an explicit true makes
                        // the backend's display name the stored username; a missing or false value
                        // leaves the local name as it is.
                        bool? usernameAlreadySet = response.ScriptData.GetBoolean("pwset");

                        if (usernameAlreadySet != null && (bool)usernameAlreadySet) {
                            GSAuthentication.UserSelectedUsername = true;
                            GSAuthentication.Username = response.DisplayName;
                            PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Username, response.DisplayName);
                        }

                        // Stores the link: GoogleSynced and Cloudsave become 1 and the Play Games
                        // display name is saved as the account name, then the preferences are
                        // written out.
                        GSAuthentication.AccountId = response.UserId;
                        GSAuthentication.GoogleSynced = true;
                        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced, 1);
                        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave, 1);
                        PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.GoogleAccountName, PlayGamesPlatform.Instance.GetUserDisplayName());
                        ZPlayerPrefs.Save();

                        GSAuthentication.GetLoginBonusInfo(response);
                        MultiplayerGameManager.Instance.GetChallengesFromGamesparks();

                        SyncWithGoogleButton.interactable = false;
                        DesyncGoogleAccountButton.interactable = true;

                        // This must run after GoogleAccountName is stored, because SetAsSynced
                        // reads it to fill AccountName.
                        SetAsSynced();

                        string jsonSave = response.ScriptData.GetString("playerData");

                        // The backend sends the value nosave when it holds no savegame, and then
                        // the local state is uploaded at once. Any other value is a JSON save, and
                        // the player chooses between it and the local progress.
                        if (jsonSave.Equals("nosave")) {

                            GamesparksSavegameSerializer.UploadSavegame(GameManager.CurrentGameState);

                        }
                        else {
                            // Open modal to ask
                            GameObject modal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                            // The first callback parses the cloud save and applies it to the
                            // current game state. The second keeps local progress by uploading it
                            // over the cloud copy. Both remove the modal's listeners and destroy
                            // it.
                            if (modal != null) {
                                modal.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Load_Cloud_Save_,
                                ScriptLocalization.Load_Cloud_Save_Question, () => {

                                    JSONNode playerData = SimpleJSON.JSON.Parse(jsonSave);
                                    GameManager.CurrentGameState.ApplyCloudSave(playerData, false);

                                    modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                                    Destroy(modal);

                                }, () => {

                                    GamesparksSavegameSerializer.UploadSavegame(GameManager.CurrentGameState);
                                    modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                                    Destroy(modal);

                                }, false);
                            }
                        }
                    }

                }, (error) => {
                    // When the request fails, the panel returns to unlinked so the player can try
                    // again.
                    if (_loadingScreenGameObject != null) {
                        Destroy(_loadingScreenGameObject);
                    }

                    SyncWithGoogleButton.interactable = true;
                    DesyncGoogleAccountButton.interactable = false;

                    if (PopupManager.Instance != null) {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.GooglePlayError);
                    }
                });
    }


    /// <summary>
    /// Configures and activates Play Games, starts sign-in, then waits 30 one-second steps.
    /// Reaching the end means no login callback arrived in time. In that case it resets the
    /// buttons, clears the overlay and shows the error. LoginCallbackFunction kills this coroutine
    /// first when sign-in answers.
    /// </summary>
    private IEnumerator<float> AuthenticateWithPlayGames() {
        int timeOutTimer = 30;

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .AddOauthScope("https://www.googleapis.com/auth/games")
        .RequestServerAuthCode(false)
        .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        // Authenticate returns at once, and the outcome arrives later in LoginCallbackFunction.
        Social.localUser.Authenticate(LoginCallbackFunction);

        while (timeOutTimer > 0) {
            timeOutTimer--;
            yield return Timing.WaitForSeconds(1);
        }

        SyncWithGoogleButton.interactable = true;
        DesyncGoogleAccountButton.interactable = false;

        if (_loadingScreenGameObject != null) {
            Destroy(_loadingScreenGameObject);
        }

        if (PopupManager.Instance != null) {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.GooglePlayError);
        }
    }

    /// <summary>
    /// Killing the timeout first keeps its error modal from showing after this result. On success
    /// the connect step runs. On failure the overlay is cleared, an error is shown, and the panel
    /// resets to unlinked.
    /// </summary>
    private void LoginCallbackFunction(bool success) {

        Timing.KillCoroutines(_googleCoroutine);

        if (success) {
            TryActualSyncProcess();
        }
        else {
            if (_loadingScreenGameObject != null) {
                Destroy(_loadingScreenGameObject);
            }
            if (PopupManager.Instance != null) {
                PopupManager.Instance.DisplayModal(PopupManager.ModalType.GooglePlayError);
            }

            SyncWithGoogleButton.interactable = true;
            DesyncGoogleAccountButton.interactable = false;
        }
    }

    /// <summary>
    /// Marks the linked state and shows the synced marker. If no account name has been stored,
    /// AccountName keeps its previous text.
    /// </summary>
    private void SetAsSynced() {
        _synced = true;
        AccountSynced.text = "\uF00C";

        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.GoogleAccountName)) {
            AccountName.text = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.GoogleAccountName);
        }
    }

    /// <summary>
    /// The desync button is disabled at once, so a second tap during the 0.4 s punch cannot start
    /// another disconnect.
    /// </summary>
    private void PunchAndDesync() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        DesyncGoogleAccountButton.interactable = false;
        DesyncGoogleAccountButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7)
               .SetEase(Ease.OutBack).SetLoops(0)
               .onComplete = () => {
                   DesyncAccount();
               };
    }

    /// <summary>
    /// If the panel is already unlinked, it only restores the unlinked buttons. Otherwise it shows
    /// the overlay and sends a disconnect request with a 10 s response limit.
    /// </summary>
    private void DesyncAccount() {

        if (!_synced) {
            SyncWithGoogleButton.interactable = true;
            DesyncGoogleAccountButton.interactable = false;
            return;
        }

        // When the account has no username and password set, the panel shows unlinked before the
        // request goes out. This also clears _synced, and the default error branches set it back.
        if (!PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.UsernamePasswordSet)
            || PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.UsernamePasswordSet) == 0) {

            DesyncGoogleAccountButton.interactable = false;
            SetAsDesynced();
        }

        DesyncGoogleAccountButton.interactable = false;

        _loadingScreenGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), this.gameObject.transform) as GameObject;

        new SocialDisconnectRequest()
            .SetSystemId("GY")
            .SetMaxResponseTimeInMillis(10000)
            .Send((response) => {

                if (_loadingScreenGameObject != null) {
                    Destroy(_loadingScreenGameObject);
                }

                if (!response.HasErrors) {
                    // On success the local record of the link is cleared, sync is enabled again,
                    // and PreventGoogleAutoSync is set to 1.
                    SetAsDesynced();

                    _synced = false;
                    SyncWithGoogleButton.interactable = true;
                    PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced, 0);
                    PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.GoogleAccountName, string.Empty);
                    PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.PreventGoogleAutoSync, 1);
                    ZPlayerPrefs.Save();
                }
                else {
                    // NOT_CONNECTED means the backend already has no link, so local state and the
                    // panel are cleared to match, but PreventGoogleAutoSync is left unset. Any other
                    // error keeps the account linked and shows it so.
                    switch (response.Errors.GetString("systemId")) {
                        case "NOT_CONNECTED":
                            if (PopupManager.Instance != null) {
                                PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotSynchronized);
                            }

                            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced, 0);
                            PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.GoogleAccountName, string.Empty);
                            ZPlayerPrefs.Save();
                            _synced = false;
                            GoogleNotSynced();
                            break;
                        default:
                            if (PopupManager.Instance != null) {
                                PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
                            }

                            SetAsSynced();
                            DesyncGoogleAccountButton.interactable = true;
                            break;
                    }
                }

            }, (error) => {

                if (_loadingScreenGameObject != null) {
                    Destroy(_loadingScreenGameObject);
                }


                // Reads systemId in the same way as the response's error branch and applies the
                // same two outcomes.
                switch (error.Errors.GetString("systemId")) {
                    case "NOT_CONNECTED":
                        if (PopupManager.Instance != null) {
                            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotSynchronized);
                        }

                        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced, 0);
                        PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.GoogleAccountName, string.Empty);
                        ZPlayerPrefs.Save();
                        _synced = false;
                        GoogleNotSynced();
                        break;
                    default:
                        if (PopupManager.Instance != null) {
                            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
                        }

                        SetAsSynced();
                        DesyncGoogleAccountButton.interactable = true;
                        break;
                }

            });
    }

    /// <summary>
    /// Clears _synced and the account name and shows the unsynced marker. Stored preferences are
    /// left for the callers to change.
    /// </summary>
    private void SetAsDesynced() {
        _synced = false;
        AccountSynced.text = "\uF00D";
        AccountName.text = string.Empty;
    }
}
