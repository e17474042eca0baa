/*
 * Manages linking and unlinking a Twitch account through GameSparks from a settings panel. Start
 * sets up the panel from the TwitchSynced preference. Each button plays a sound and a punch-scale
 * animation, and runs its action only when the tween completes. Getting a token opens the Twitch
 * authorize page and shows the token entry panel; syncing sends the typed token in a
 * TwitchConnectRequest, stores the account data and offers to load or overwrite the cloud save.
 * Desyncing sends a SocialDisconnectRequest and brings the local flag in line with the reply.
 * _synced mirrors the indicator and decides whether a disconnect request is sent at all.
 */
using DG.Tweening;
using GameSparks.Api.Responses;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TwitchAccountController : MonoBehaviour
{
    public TextMeshProUGUI AccountSynced;
    public Button GetTwitchTokenButton;
    public Button DesyncTwitchAccountButton;
    public Button SyncButton;
    public Button CancelButton;

    public TMP_InputField TwitchTokenInputField;
    public GameObject EnterTwitchDetailsGameObject;

    /// <summary>
    /// Changed only through SetAsSynced, SetAsDesynced and the disconnect callbacks, and read by
    /// DesyncAccount.
    /// </summary>
    private bool _synced;

    // Use this for initialization
    void Start()
    {
        // The key must exist and hold 1; any other state shows the panel as not synced.
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.TwitchSynced) && PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.TwitchSynced) == 1)
        {
            TwitchAlreadySynced();
        }
        else
        {
            TwitchNotSynced();
        }

        GetTwitchTokenButton.onClick.AddListener(PunchAndGetToken);
        DesyncTwitchAccountButton.onClick.AddListener(PunchAndDesync);
        SyncButton.onClick.AddListener(PunchAndSync);
        // Starts disabled, and Update then enables it on any frame where the token field has text.
        SyncButton.interactable = false;
        CancelButton.onClick.AddListener(PunchAndClose);
    }

    // Update is called once per frame
    private void Update()
    {
        if (TwitchTokenInputField.text.Length > 0)
        {
            SyncButton.interactable = true;
        }
        else
        {
            SyncButton.interactable = false;
        }
    }

    private void PunchAndClose()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        const float duration = 0.4f;
        const int vibrato = 7;
        const float elasticity = 0.3f;
        const int loops = 0;
        var animationStrength = new Vector3(-0.1f, -0.1f, -0.1f);
        var tween = CancelButton.transform.DOPunchScale(animationStrength, duration, vibrato, elasticity).SetEase(Ease.InQuad).SetLoops(loops);
        // The container closes only after the 0.4-second punch animation finishes, not at the
        // moment of the click.
        tween.onComplete = AccountSyncController.Instance.CloseTwitchContainer;
    }

    private void PunchAndSync()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        const float duration = 0.4f;
        const int vibrato = 7;
        const float elasticity = 0.3f;
        const int loops = 0;
        var animationStrength = new Vector3(-0.1f, -0.1f, -0.1f);
        var tween = SyncButton.transform.DOPunchScale(animationStrength, duration, vibrato, elasticity).SetEase(Ease.InQuad).SetLoops(loops);
        tween.onComplete = SyncWithToken;
    }

    private void SyncWithToken()
    {
        // The token is read before the field is cleared, so the request still receives it.
        var token = TwitchTokenInputField.text;
        // The loading overlay is destroyed in both the response callback and the error callback.
        var loadingScreen = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), gameObject.transform) as GameObject;
        TwitchTokenInputField.text = string.Empty;
        // The request links to the current player and allows switching to an existing player for
        // this account. The display name is not synced.
        new GameSparks.Api.Requests.TwitchConnectRequest().SetAccessToken(token).SetDoNotLinkToCurrentPlayer(false).SetSyncDisplayName(false).SetSwitchIfPossible(true).Send((GameSparks.Api.Responses.AuthenticationResponse response) =>
        {
            if (loadingScreen != null)
                Destroy(loadingScreen);
            // The UI is marked synced only for a response without errors, when the prefs are saved.
            EnterTwitchDetailsGameObject.SetActive(false);
            if (!response.HasErrors)
            {
                TwitchAlreadySynced();
                // When the server script returns pwset as true, the display name is taken as the
                // user-selected username and stored locally. A missing or false flag leaves the
                // username unchanged.
                var pwset = response.ScriptData.GetBoolean("pwset");
                if (pwset != null && (bool)pwset)
                {
                    GSAuthentication.UserSelectedUsername = true;
                    GSAuthentication.Username = response.DisplayName;
                    PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Username, response.DisplayName);
                }

                GSAuthentication.AccountId = response.UserId;
                // The synced flag, the token and the cloud-save flag are written together and
                // saved in one ZPlayerPrefs.Save call.
                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.TwitchSynced, 1);
                PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.TwitchToken, token);
                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave, 1);
                ZPlayerPrefs.Save();
                GSAuthentication.GetLoginBonusInfo(response);
                MultiplayerGameManager.Instance.GetChallengesFromGamesparks();
                var jsonSave = response.ScriptData.GetString("playerData");

                // When the marker is "nosave", the local game state is uploaded and no modal is
                // shown.
                if (jsonSave.Equals("nosave"))
                {
                    GamesparksSavegameSerializer.UploadSavegame(GameManager.CurrentGameState);
                    return;
                }

                // Otherwise the player chooses in a modal. The first callback parses the server
                // save and applies it, and the second uploads the local state instead. Both remove
                // the modal's listeners before destroying it.
                GameObject modal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;

                if (modal != null)
                {
                    modal.GetComponent<ModalScreenHandler>().SetUpModal(I2.Loc.ScriptLocalization.Load_Cloud_Save_, I2.Loc.ScriptLocalization.Load_Cloud_Save_Question, () =>
                    {
                        var cloudSave = SimpleJSON.JSON.Parse(jsonSave);
                        GameManager.CurrentGameState.ApplyCloudSave(cloudSave, false);
                        modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                        Destroy(modal);
                    }, () =>
                    {
                        GamesparksSavegameSerializer.UploadSavegame(GameManager.CurrentGameState);
                        modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                        Destroy(modal);
                    });
                }
            }
        }, error =>
        {
            if (loadingScreen != null)
                Destroy(loadingScreen);
            EnterTwitchDetailsGameObject.SetActive(false);
            // A failed request resets the panel to the unlinked layout, even if the account was
            // shown as synced before.
            TwitchNotSynced();
            if (PopupManager.Instance != null)
            {
                PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            }
        });
    }

    private void PunchAndDesync()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        const float duration = 0.4f;
        const int vibrato = 7;
        const float elasticity = 0.3f;
        const int loops = 0;
        var animationStrength = new Vector3(-0.1f, -0.1f, -0.1f);
        var tween = DesyncTwitchAccountButton.transform.DOPunchScale(animationStrength, duration, vibrato, elasticity).SetEase(Ease.InQuad).SetLoops(loops);
        tween.onComplete = DesyncAccount;
    }

    private void DesyncAccount()
    {
        // If no link is known, nothing is sent and the buttons are reset to the unlinked layout.
        if (!_synced)
        {
            GetTwitchTokenButton.interactable = true;
            DesyncTwitchAccountButton.interactable = false;
            return;
        }

        // When UsernamePasswordSet is missing or 0, the indicator is switched to desynced before
        // the request. The request is sent in both cases.
        if (!PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.UsernamePasswordSet) || PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.UsernamePasswordSet) == 0)
        {
            DesyncTwitchAccountButton.interactable = false;
            SetAsDesynced();
        }

        DesyncTwitchAccountButton.interactable = false;
        var loadingScreen = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), gameObject.transform) as GameObject;
        // The disconnect uses system id TC and allows 10000 ms, which is ten seconds, for a reply.
        new GameSparks.Api.Requests.SocialDisconnectRequest().SetSystemId("TC").SetMaxResponseTimeInMillis(10000).Send((SocialDisconnectResponse response) =>
        {
            if (loadingScreen != null)
                Destroy(loadingScreen);
            if (!response.HasErrors)
            {
                SetAsDesynced();
                _synced = false;
                GetTwitchTokenButton.interactable = true;
                PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.TwitchSynced, 0);
                ZPlayerPrefs.Save();
            }
            else
            {
                // On NOT_CONNECTED, the local flag and the UI are cleared to the unlinked state.
                // Any other error restores the synced layout and re-enables desync so the user can
                // try again.
                switch (response.Errors.GetString("systemId"))
                {
                    case "NOT_CONNECTED":
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotSynchronized);
                        }

                        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.TwitchSynced, 0);
                        ZPlayerPrefs.Save();
                        _synced = false;
                        TwitchNotSynced();
                        break;
                    default:
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
                        }

                        SetAsSynced();
                        DesyncTwitchAccountButton.interactable = true;
                        break;
                }
            }
        }, error =>
        {
            if (loadingScreen != null)
                Destroy(loadingScreen);
            // The error callback repeats the same two-way handling as the error branch of the
            // response callback.
            switch (error.Errors.GetString("systemId"))
            {
                case "NOT_CONNECTED":
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotSynchronized);
                    }

                    PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.TwitchSynced, 0);
                    ZPlayerPrefs.Save();
                    _synced = false;
                    TwitchNotSynced();
                    break;
                default:
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
                    }

                    SetAsSynced();
                    DesyncTwitchAccountButton.interactable = true;
                    break;
                }
        });
    }

    private void SetAsDesynced()
    {
        _synced = false;
        // Shows the unlinked glyph in AccountSynced and clears _synced together with it.
        AccountSynced.text = "\uF00D";
    }

    private void PunchAndGetToken()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        const float duration = 0.4f;
        const int vibrato = 7;
        const float elasticity = 0.3f;
        const int loops = 0;
        var animationStrength = new Vector3(-0.1f, -0.1f, -0.1f);
        var tween = GetTwitchTokenButton.transform.DOPunchScale(animationStrength, duration, vibrato, elasticity).SetEase(Ease.InQuad).SetLoops(loops);
        tween.onComplete = GetTwitchToken;
    }

    private void GetTwitchToken()
    {
        GetTwitchTokenButton.interactable = false;
        EnterTwitchDetailsGameObject.SetActive(true);
        // The entry panel is shown and the get-token button disabled before the browser opens.
        // Either sync callback hides the panel again.
        Application.OpenURL(
            "https://api.twitch.tv/kraken/oauth2/authorize?client_id=YOUR_TWITCH_CLIENT_ID&redirect_uri=http://www.studio.example/twitchauth/twitchauth.html&response_type=token&scope=user_read");
    }

    /// <summary>
    /// The unlinked layout enables get-token and disables desync, and TwitchAlreadySynced sets the
    /// reverse.
    /// </summary>
    private void TwitchNotSynced()
    {
        SetAsDesynced();
        GetTwitchTokenButton.interactable = true;
        DesyncTwitchAccountButton.interactable = false;
    }

    private void TwitchAlreadySynced()
    {
        SetAsSynced();
        GetTwitchTokenButton.interactable = false;
        DesyncTwitchAccountButton.interactable = true;
    }

    private void SetAsSynced()
    {
        _synced = true;
        AccountSynced.text = "\uF00C";
    }
}
