/*
 * Main-menu entry button for multiplayer. Update lights two star markers once the player is
 * authenticated and any multiplayer or friend notification is pending, and the markers stay on for
 * the life of the object. A click plays a sound and a punch animation. StartMultiplayerGame then
 * checks, in order, the connection, the build version, the chosen username and the local quiz
 * data, and shows an error, modal or prompt for the first check that fails. When data is missing
 * it starts a download, and the event handlers carry on from there to the multiplayer menu.
 */
using DG.Tweening;
using GameSparks.Api.Responses;
using GameSparks.Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerButton : MonoBehaviour {

    public GameObject Star1;
    public GameObject Star2;

    private GameObject _instantiatedObject;
    private GameObject _downloadingGameObject;

    /// <summary>
    /// Set once the stars are shown so that Update stops checking. Nothing in this class resets it.
    /// </summary>
    private bool _xpNotifierActive;

	private void Start () {
        GetComponent<Button>().onClick.AddListener(PunchButton);
    }

    private void PunchButton() {
        QuizAudioPlayer.Instance.PlayMenuButtonSound();
        transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = StartMultiplayerGame;
    }

    private void Update() {
        if (GSAuthentication.Authenticated && !_xpNotifierActive) {
            if (MultiplayerGameManager.ExperiencePending || MultiplayerGameManager.IsMyMpTurn || GameManager.CurrentGameState.NewMultiplayerGamesPending 
                || GameManager.CurrentGameState.NewFriendRequestsPending) {

                _xpNotifierActive = true;
                Star1.SetActive(true);
                Star2.SetActive(true);
            }
        }
    }

    private void StartMultiplayerGame() {
        // A missing connection and a multiplayer mode that has not booted both show the same
        // connection error screen.
        if (!GS.Authenticated || !GameManager.MultiplayerModeBooted) {
            _instantiatedObject = Instantiate(Resources.Load("Prefabs/ErrorPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;

            if (_instantiatedObject != null) {
                _instantiatedObject.GetComponent<ErrorScreenHandler>().SetupErrorScreen(ScriptLocalization.Connection_error_title, ScriptLocalization.Connection_error_text);
            }

            return;
        }

        if (!GameManager.CorrectBuildVersion) {
            // The build check returns even when no PopupManager exists, so in that case the click
            // shows nothing.
            if (PopupManager.Instance != null) {
                PopupManager.Instance.DisplayModal(PopupManager.ModalType.WrongBuildVersion);
            }

            return;
        }

        if (!GSAuthentication.UserSelectedUsername) {
            _instantiatedObject = Instantiate(Resources.Load("Prefabs/SetUsernamePrefab", typeof(GameObject)), GameObject.FindWithTag("UIContainer").transform) as GameObject;
            return;
        }

        if (!GameManager.DataReadyForMultiplayer) {
            _downloadingGameObject = Instantiate(Resources.Load("Prefabs/DownloadingDataPrefab", typeof(GameObject)), GameObject.FindWithTag("UIContainer").transform) as GameObject;

            // Both handlers are subscribed before the download starts. Each handler removes both
            // subscriptions, so a later click does not stack duplicates.
            CustomEventDelegator.updatedQuizData += HandleNewDataAfterUpdate;
            CustomEventDelegator.errorUpdatingQuizData += HandleUpdateError;
            QuizdataDownloaderService.Instance.UpdateQuizData();
        } else {
            // Clears the pending-turn flag as the player enters the multiplayer menu.
            MultiplayerGameManager.IsMyMpTurn = false;
            SceneManagement.LoadMultiplayerMenu();
        }
    }

    private void HandleUpdateError() {
        CustomEventDelegator.updatedQuizData -= HandleNewDataAfterUpdate;
        CustomEventDelegator.errorUpdatingQuizData -= HandleUpdateError;

        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ErrorUpdatingGameData);
    }

    private void HandleNewDataAfterUpdate() {
        CustomEventDelegator.updatedQuizData -= HandleNewDataAfterUpdate;
        CustomEventDelegator.errorUpdatingQuizData -= HandleUpdateError;

        // Question data is rebuilt from the download. Multiplayer opens only if both item and
        // country data then report good, and otherwise the error modal is shown.
        GameManager.ReInitializeQuestionData();

        if (GameManager.RunningGoodItemData && GameManager.RunningGoodCountryData) {
            GameManager.DataReadyForMultiplayer = true;
            Destroy(_downloadingGameObject);
            SceneManagement.LoadMultiplayerMenu();
        } else {
            Destroy(_downloadingGameObject);
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.ErrorUpdatingGameData);
        }
    }
}
