/*
 * Drives one friend row in the friends list. It shows the friend's display name and turns a press
 * of its challenge button into one of two server actions: accepting a pending rematch, or creating
 * a new two-player duel. A press first runs local checks: the active-challenge cap, GameSparks
 * authentication, and whether an active challenge with this friend already exists. It then shows a
 * loading overlay and looks for a pending challenge from this friend before creating a new one. A
 * newly created challenge is fetched again by its instance id so it can be registered as an active
 * challenge.
 */
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each SetupFriend call adds another click listener, so the row is meant to be set up once after
/// instantiation, as FriendsContainerUpdater.FillWithFriends does.
/// </summary>
public class FriendObject : MonoBehaviour
{
    public Button ChallengeButton;
    public TextMeshProUGUI FriendName;

    /// <summary>
    /// Friend record from the manager's friend list; "displayName" labels the row and "friendId" is
    /// compared against challenger and challenged ids.
    /// </summary>
    private GSData _friend;

    /// <summary>
    /// Overlay created in ChallengeFriend and destroyed by whichever response callback ends the
    /// request; it is kept in a field because those callbacks run later in other methods.
    /// </summary>
    private GameObject _loadingScreenGameObject;

    public void SetupFriend(GSData friend)
    {
        _friend = friend;
        FriendName.text = _friend.GetString("displayName");
        ChallengeButton.onClick.AddListener(ChallengeFriend);
    }

    private void ChallengeFriend()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // Disabled first so repeated taps cannot start a second request; each early return below
        // turns it back on.
        ChallengeButton.interactable = false;
        // Cap on active challenges counted by MultiplayerGameManager: with 8 active the flow
        // continues, with 9 or more a localized error popup is shown instead.
        if (MultiplayerGameManager.NumberOfActiveChallenges >= 9)
        {
            GameObject errorPopup = Instantiate(Resources.Load("Prefabs/ErrorPrefab", typeof(GameObject)),
                GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
            if (errorPopup != null)
            {
                errorPopup.GetComponent<ErrorScreenHandler>().SetupErrorScreen(ScriptLocalization.Maximum_matches_title,
                    ScriptLocalization.Maximum_matches_text);
            }
            ChallengeButton.interactable = true;
            return;
        }

        // The return sits inside the PopupManager check, so with no PopupManager instance the flow
        // continues past this block.
        if (GS.Authenticated == false)
        {
            if (PopupManager.Instance != null)
            {
                PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
                ChallengeButton.interactable = true;
                return;
            }
        }

        // search the current active games to see if there is an existing challenge with this friend
        foreach (ChallengeObject activeChallengeObject in MultiplayerGameManager.ActiveChallengeObjects)
        {
            // A match on either side counts, so an active challenge the friend started also blocks
            // a new one.
            if (activeChallengeObject.GetChallengedId().Equals(_friend.GetString("friendId")) ||
                activeChallengeObject.GetChallengerId().Equals(_friend.GetString("friendId")))
            {
                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ChallengeRunning);
                }

                ChallengeButton.interactable = true;
                return;
            }
        }

        // The overlay is created only after the local checks pass, so none of the earlier returns
        // has one to clean up.
        _loadingScreenGameObject = Instantiate(
                Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)),
                GameObject.FindGameObjectWithTag("UIContainer").transform) as
            GameObject;

        // A pending challenge whose challenger is this friend is accepted instead of creating a
        // new challenge.
        foreach (PendingGameObject pendingChallengeObject in GameManager.CurrentGameState.PendingChallengeObjects)
        {
            if (pendingChallengeObject.ChallengerId.Equals(_friend.GetString("friendId")))
            {
                AcceptPendingRematch(pendingChallengeObject);
                // The button is re-enabled right after the accept request is sent, not when its
                // response arrives.
                ChallengeButton.interactable = true;
                return;
            }
        }

        // No pending rematch found
        CreateNewChallenge(_friend.GetString("friendId"));
    }

    /// <summary>
    /// Sends an accept for the pending challenge's id; both callbacks remove the loading overlay
    /// first, then branch on the "challengeInstanceId" entry of Errors.
    /// </summary>
    private void AcceptPendingRematch(PendingGameObject pendingChallenge)
    {
        new AcceptChallengeRequest().SetChallengeInstanceId(pendingChallenge.ChallengeId).Send(
            response =>
            {
                if (_loadingScreenGameObject != null)
                {
                    Destroy(_loadingScreenGameObject);
                }

                if (!response.HasErrors)
                {
                    // On success the pending entry is dropped and the window is closed through the
                    // parent's FriendsContainerUpdater, so this row has to be a direct child of
                    // that container.
                    MultiplayerGameManager.RemovePendingChallenge(pendingChallenge);
                    ChallengeButton.interactable = true;
                    transform.parent.GetComponent<FriendsContainerUpdater>().UiHandler.CloseFriendsWindow();
                    return;
                }

                // "INVALID" removes the pending entry so it is not offered again and leaves the
                // button disabled; any other error is shown as a connection timeout and re-enables
                // the button.
                switch (response.Errors.GetString("challengeInstanceId"))
                {
                    case "INVALID":
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                        }

                        MultiplayerGameManager.RemovePendingChallenge(pendingChallenge);
                        break;
                    default:
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                        }

                        ChallengeButton.interactable = true;
                        break;
                }
            }, error =>
            {
                if (_loadingScreenGameObject != null)
                {
                    Destroy(_loadingScreenGameObject);
                }

                // The error callback uses the same branching as the response callback's error
                // path.
                switch (error.Errors.GetString("challengeInstanceId"))
                {
                    case "INVALID":
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                        }

                        MultiplayerGameManager.RemovePendingChallenge(pendingChallenge);
                        break;
                    default:
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                        }

                        ChallengeButton.interactable = true;
                        break;
                }
            });
    }

    /// <summary>
    /// Creates a private "duel" challenge for exactly two players, inviting only opponentId, and
    /// set to start automatically once both have joined.
    /// </summary>
    private void CreateNewChallenge(string opponentId)
    {
        List<string> usersToChallenge = new List<string>();
        usersToChallenge.Add(opponentId);

        // End and expiry are both seven days from now in UTC; a challenge created at noon on a
        // Monday ends at noon the following Monday.
        System.DateTime endTime = System.DateTime.UtcNow.AddDays(7);
        new CreateChallengeRequest()
            .SetAccessType("PRIVATE")
            .SetAutoStartJoinedChallengeOnMaxPlayers(true)
            .SetChallengeShortCode("duel")
            .SetMaxPlayers(2)
            .SetMinPlayers(2)
            .SetEndTime(endTime)
            .SetExpiryTime(endTime)
            .SetUsersToChallenge(usersToChallenge)
            .Send(response =>
            {
                if (!response.HasErrors)
                {
                    // The overlay stays up on success; GetUpdatedChallengeObject removes it once
                    // the challenge has been fetched.
                    GetUpdatedChallengeObject(response.ChallengeInstanceId);
                }
                else
                {
                    if (_loadingScreenGameObject != null)
                    {
                        Destroy(_loadingScreenGameObject);
                    }

                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                    }

                    ChallengeButton.interactable = true;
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

                ChallengeButton.interactable = true;
            });
    }

    /// <summary>
    /// Fetches the challenge just created by its id, so the ChallengeObject is built from the
    /// server's copy.
    /// </summary>
    private void GetUpdatedChallengeObject(string challengeId)
    {
        new GetChallengeRequest().SetChallengeInstanceId(challengeId).Send(response =>
        {
            if (_loadingScreenGameObject != null)
            {
                Destroy(_loadingScreenGameObject);
            }

            if (!response.HasErrors)
            {
                ChallengeButton.interactable = true;
                // Raises the counter used by the cap check in ChallengeFriend; a successful create
                // moves it from 8 to 9, which blocks further challenges.
                MultiplayerGameManager.NumberOfActiveChallenges++;
                MultiplayerGameManager.AddNewActiveChallenge(new ChallengeObject(response.Challenge));
                transform.parent.GetComponent<FriendsContainerUpdater>().UiHandler.CloseFriendsWindow();
                return;
            }

            // Same error key and branching as AcceptPendingRematch, but there is no pending entry
            // to remove.
            string errorReason = response.Errors.GetString("challengeInstanceId");
            ChallengeButton.interactable = true;
            switch (errorReason)
            {
                case "INVALID":
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                    }

                    break;

                default:
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                    }

                    break;
            }
        }, error =>
        {
            if (_loadingScreenGameObject != null)
            {
                Destroy(_loadingScreenGameObject);
            }

            // Mirrors the response callback's error branch.
            string errorReason = error.Errors.GetString("challengeInstanceId");
            ChallengeButton.interactable = true;
            switch (errorReason)
            {
                case "INVALID":
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                    }

                    break;

                default:
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                    }

                    break;
            }
        });
    }
}
