/*
 * Drives two overlay panels, finished matches and friends, each with an open button and a back
 * button. Every tap plays the secondary button sound and a short shrink punch on the tapped
 * button, and the panel change runs only when that tween completes. Opening either panel hides the
 * other one and clears its unread counters in the saved game state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlternativeUIHandler : MonoBehaviour {
    public Button FinishedMatchesButton, FinishedMatchesBackButton, FriendsButton, FriendsBackButton;
    public GameObject FinishedMatchesGameObject, FriendsGameObject;

    /// <summary>
    /// Listeners are added here and removed in OnDisable, so they are added again each time the
    /// object is enabled again.
    /// </summary>
    void OnEnable() {

        FinishedMatchesButton.onClick.AddListener(PunchAndHandleFinishedMatchesTap);
        FinishedMatchesBackButton.onClick.AddListener(PunchAndCloseFinishedMatches);

        FriendsButton.onClick.AddListener(PunchAndHandleFriendsTap);
        FriendsBackButton.onClick.AddListener(PunchAndCloseFriends);
    }

    void OnDisable() {

        // RemoveAllListeners drops every listener added at runtime on these buttons, not only the
        // ones from OnEnable; listeners set in the Inspector stay.
        FinishedMatchesButton.onClick.RemoveAllListeners();
        FinishedMatchesBackButton.onClick.RemoveAllListeners();

        FriendsButton.onClick.RemoveAllListeners();
        FriendsBackButton.onClick.RemoveAllListeners();

    }


    private void PunchAndHandleFinishedMatchesTap() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // Punches the scale by -0.1 on each axis for 0.4 seconds with 7 vibrations and 0.3
        // elasticity, then runs the handler from onComplete, so the panel changes about 0.4
        // seconds after the tap.
        FinishedMatchesButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InOutSine).SetLoops(0).onComplete = HandleFinishedMatchesTap;
    }

    private void PunchAndCloseFinishedMatches() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        FinishedMatchesBackButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InOutSine).SetLoops(0).onComplete = () => {
            FinishedMatchesGameObject.SetActive(false);
        };
    }

    private void PunchAndHandleFriendsTap() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        FriendsButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InOutSine).SetLoops(0).onComplete = HandleFriendsTap;
    }

    private void PunchAndCloseFriends() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        FriendsBackButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InOutSine).SetLoops(0).onComplete = () => {
            FriendsGameObject.SetActive(false);
        };
    }

    /// <summary>
    /// Works as a toggle, so a second tap on the open button closes the panel. Opening zeroes the
    /// new finished games count, sets the pending flag, saves the state, then hides the friends
    /// panel so only one panel shows.
    /// </summary>
    private void HandleFinishedMatchesTap() {
        if(FinishedMatchesGameObject.activeSelf) {
            FinishedMatchesGameObject.SetActive(false);
        } else {

            GameManager.CurrentGameState.NewFinishedMultiplayerGames = 0;
            GameManager.CurrentGameState.NewMultiplayerGamesPending = true;
            GameManager.CurrentGameState.Save();
            FinishedMatchesGameObject.SetActive(true);
            FriendsGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The same toggle as for finished matches, but it clears both the friend request count and its
    /// pending flag before saving.
    /// </summary>
    private void HandleFriendsTap() {
        if(FriendsGameObject.activeSelf) {
            FriendsGameObject.SetActive(false);
        } else {
            GameManager.CurrentGameState.NewPendingFriendRequests = 0;
            GameManager.CurrentGameState.NewFriendRequestsPending = false;
            GameManager.CurrentGameState.Save();
            FriendsGameObject.SetActive(true);
            FinishedMatchesGameObject.SetActive(false);
        }
    }


    public void CloseFriendsWindow() {
        FriendsGameObject.SetActive(false);
    }

    public void CloseFinishedWindow() {
        FinishedMatchesGameObject.SetActive(false);
    }
}
