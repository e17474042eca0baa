/*
 * Fills this container with rows for pending friend requests and current friends, and sends friend
 * requests by display name. Loading is driven by the MultiplayerGameManager.NewSocialFriendsLoaded
 * flag. Start either builds rows from lists that are already loaded or asks the manager to load
 * them, and Update rebuilds the rows whenever the flag is set. FillWithFriends clears the flag, so
 * each load is drawn once. Friend rows reach back to this component through their parent to close
 * the window via UiHandler.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LogEventRequest = GameSparks.Api.Requests.LogEventRequest;

public class FriendsContainerUpdater : MonoBehaviour
{
    /// <summary>
    /// FriendObject reads this through transform.parent to close the friends window after a
    /// challenge starts or a rematch is accepted.
    /// </summary>
    public AlternativeUIHandler UiHandler;
    public TMP_InputField FriendNameInputField;
    public TextMeshProUGUI FriendErrorText;
    public Button AddFriendButton;

    void Start()
    {
        if (MultiplayerGameManager.NewSocialFriendsLoaded)
        {
            FillWithFriends();
        }
        else
        {
            MultiplayerGameManager.LoadSocialFriends();
        }

        // Clearing first means the add-friend handler is attached only once, even if the button
        // already had listeners.
        AddFriendButton.onClick.RemoveAllListeners();
        AddFriendButton.onClick.AddListener(PunchAndAddFriend);
    }

    /// <summary>
    /// Polls the manager flag every frame; because FillWithFriends resets it, the rebuild runs once
    /// per load.
    /// </summary>
    private void Update()
    {
        if (MultiplayerGameManager.NewSocialFriendsLoaded)
        {
            ClearAllFriends(); // Clear existing friends entries before loading new list
            FillWithFriends();
        }
    }

    /// <summary>
    /// Disables the button and plays a punch-scale tween; the request is sent only from the tween's
    /// onComplete, 0.4 seconds after the tap.
    /// </summary>
    private void PunchAndAddFriend()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        AddFriendButton.interactable = false;
        AddFriendButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
            .SetEase(Ease.OutSine)
            .SetLoops(0)
            .onComplete = AddFriend;
    }
    
    private void AddFriend()
    {
        string friendDisplayName = FriendNameInputField.text;

        // Names of three characters or fewer are rejected locally: "Sam" (3) fails, "Sami" (4) is
        // sent.
        if (friendDisplayName.Length <= 3)
        {
            AddFriendButton.interactable = true;
            FriendErrorText.color = Color.red;
            FriendErrorText.text = ScriptLocalization.Name_too_short;
            return;
        }

        GameObject loadingScreen = Instantiate(
                Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)),
                GameObject.FindGameObjectWithTag("UIContainer").transform) as
            GameObject;

        // The server-side "FriendRequest" event receives the typed display name, and the SDK is
        // told to give up after 10000 ms.
        new LogEventRequest()
            .SetEventKey("FriendRequest")
            .SetEventAttribute("displayName", friendDisplayName)
            .SetMaxResponseTimeInMillis(10000)
            .Send((success) =>
            {
                AddFriendButton.interactable = true;
                if (loadingScreen != null)
                {
                    Destroy(loadingScreen);
                }

                // A response with errors re-enables the button and removes the overlay but leaves
                // the message text unchanged.
                if (success.HasErrors)
                {
                    return;
                }

                FriendNameInputField.text = string.Empty;
                FriendErrorText.color = Color.green;
                FriendErrorText.text = ScriptLocalization.Friend_success;
            }, (error) =>
            {
                AddFriendButton.interactable = true;
                if (loadingScreen != null)
                {
                    Destroy(loadingScreen);
                }

                // An error without an errorCode, such as a timeout, shows as an unknown error.
                if (error.Errors.ContainsKey("errorCode"))
                {
                    string errorCode = error.Errors.GetString("errorCode");
                    FriendErrorText.color = Color.red;
                    // Known codes map to localized messages; any other code shows the literal
                    // "Unknown Error".
                    switch (errorCode)
                    {
                        case "player-pending":
                            FriendErrorText.text = ScriptLocalization.Friend_pending;
                            break;
                        case "player-declined":
                            FriendErrorText.text = ScriptLocalization.Friend_declined;
                            break;
                        case "player-accepted":
                            FriendErrorText.text = ScriptLocalization.Friend_already_friend;
                            break;
                        case "player-not-found":
                            FriendErrorText.text = ScriptLocalization.Friend_not_found;
                            break;
                        default:
                            FriendErrorText.text = "Unknown Error";
                            break;
                    }
                }
                else
                {
                    FriendErrorText.color = Color.red;
                    FriendErrorText.text = "Unknown Error";
                }
            });
    }

    /// <summary>
    /// Clears the load flag first, then adds pending-request rows before friend rows, so pending
    /// requests sit ahead of friends among the new children.
    /// </summary>
    private void FillWithFriends()
    {
        MultiplayerGameManager.NewSocialFriendsLoaded = false;
        foreach (GSData pendingFriend in MultiplayerGameManager.PendingFriends)
        {
            GameObject pendingFriendGameObject =
                Instantiate(MultiplayerGameManager.Instance.MultiplayerGamePendingFriendGameObject, transform);
            pendingFriendGameObject.GetComponent<PendingFriendObject>().SetupPendingFriend(pendingFriend);
        }

        foreach (GSData playerFriend in MultiplayerGameManager.PlayerFriends)
        {
            GameObject playerFriendGameObject =
                Instantiate(MultiplayerGameManager.Instance.MultiplayerGameFriendGameObject, transform);
            playerFriendGameObject.GetComponent<FriendObject>().SetupFriend(playerFriend);
        }
    }
    
    /// <summary>
    /// Children are copied to a list before FillWithFriends adds new rows in the same Update, so
    /// only old rows are destroyed; any child tagged "Save" is kept.
    /// </summary>
    private void ClearAllFriends()
    {
        if (transform.childCount > 0)
        {
            List<GameObject> tmp = new List<GameObject>();
            foreach (Transform child in transform) 
                tmp.Add(child.gameObject);
            tmp.ForEach(child => {
                if (child != null && child.tag.Equals("Save") == false)
                    Destroy(child);
            });
        }
    }
}
