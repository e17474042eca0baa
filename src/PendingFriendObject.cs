/*
 * Represents one incoming friend request with accept and decline buttons. Each button plays a
 * punch-scale tween, and when the tween ends it sends a GameSparks log event carrying the
 * request's "requestId", showing a loading overlay until a callback arrives. Accepting asks
 * MultiplayerGameManager to reload the social lists, which the container's Update then redraws.
 * Declining, or accepting a request the server reports as invalid, destroys this row directly.
 */
using DG.Tweening;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LogEventRequest = GameSparks.Api.Requests.LogEventRequest;

public class PendingFriendObject : MonoBehaviour
{
    public Button AcceptFriendButton;
    public Button DeclineFriendButton;
    public TextMeshProUGUI FriendName;

    /// <summary>
    /// Request record from the manager's pending list; "displayName" labels the row and "requestId"
    /// identifies it to the server.
    /// </summary>
    private GSData _pendingFriend;

    /// <summary>
    /// Each call adds both listeners again, so the row is set up once, by
    /// FriendsContainerUpdater.FillWithFriends.
    /// </summary>
    public void SetupPendingFriend(GSData pendingFriend)
    {
        _pendingFriend = pendingFriend;
        FriendName.text = _pendingFriend.GetString("displayName");
        AcceptFriendButton.onClick.AddListener(PunchAndAcceptFriendRequest);
        DeclineFriendButton.onClick.AddListener(PunchAndDeclineFriendRequest);
    }

    private void PunchAndAcceptFriendRequest()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // AcceptFriendRequest runs from onComplete, after the 0.4 second tween.
        AcceptFriendButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
           .SetEase(Ease.OutSine)
           .SetLoops(0)
           .onComplete = AcceptFriendRequest;
    }

    private void PunchAndDeclineFriendRequest()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        DeclineFriendButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
           .SetEase(Ease.OutSine)
           .SetLoops(0)
           .onComplete = DeclineFriendRequest;
    }

    private void AcceptFriendRequest()
    {
        GameObject loadingScreen = Instantiate(
                Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)),
                GameObject.FindGameObjectWithTag("UIContainer").transform) as
            GameObject;

        new LogEventRequest()
            .SetEventKey("AcceptFriendRequest")
            .SetEventAttribute("request_id", _pendingFriend.GetString("requestId"))
            .SetMaxResponseTimeInMillis(10000)
            .Send(
                (success) =>
                {
                    if (loadingScreen != null)
                    {
                        Destroy(loadingScreen);
                    }

                    // "invalid-request-id" arrives in the ScriptData of a successful response, not
                    // as an error; the row is removed without reloading the lists.
                    if (success.ScriptData != null
                        && success.ScriptData.ContainsKey("errorCode")
                        && success.ScriptData.GetString("errorCode").Equals("invalid-request-id"))
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.InvalidFriendRequest);
                        Destroy(gameObject);
                        return;
                    }

                    // The row is not destroyed here; it disappears when the reload finishes and
                    // the container rebuilds every row.
                    MultiplayerGameManager.LoadSocialFriends();
                },
                (error) =>
                {
                    if (loadingScreen != null)
                    {
                        Destroy(loadingScreen);
                    }

                    // On a network or server error the row stays in place, so the request can be
                    // tried again.
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                });
    }

    private void DeclineFriendRequest()
    {
        GameObject loadingScreen = Instantiate(
                Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)),
                GameObject.FindGameObjectWithTag("UIContainer").transform) as
            GameObject;

        new LogEventRequest()
            .SetEventKey("DeclineFriendRequest")
            .SetEventAttribute("request_id", _pendingFriend.GetString("requestId"))
            .SetMaxResponseTimeInMillis(10000)
            .Send((success) =>
            {
                if (loadingScreen != null)
                {
                    Destroy(loadingScreen);
                }

                // Invalid or not, a successful decline response destroys the row; only the modal
                // differs.
                if (success.ScriptData != null
                    && success.ScriptData.ContainsKey("errorCode")
                    && success.ScriptData.GetString("errorCode").Equals("invalid-request-id"))
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.InvalidFriendRequest);
                }

                Destroy(gameObject);
            }, (error) =>
            {
                if (loadingScreen != null)
                {
                    Destroy(loadingScreen);
                }

                // As with accepting, an error leaves the row in place.
                PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
            });
    }
}
