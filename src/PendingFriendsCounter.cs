/*
 * Shows pending friend requests as a "+N" badge, reading NewPendingFriendRequests at start and
 * again whenever NewFriendRequestsPending is raised.
 */
using DG.Tweening;
using UnityEngine;

public class PendingFriendsCounter : MonoBehaviour
{
    private TMPro.TextMeshProUGUI _counter;

    // Use this for initialization
    void Start()
    {
        _counter = GetComponent<TMPro.TextMeshProUGUI>();
        int newFriends = GameManager.CurrentGameState.NewPendingFriendRequests;

        if (newFriends == 0)
            return;

        SetCounter(newFriends);
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameManager.CurrentGameState.NewFriendRequestsPending)
            return;

        // Clearing the flag makes the refresh run once per raise; the game state is not saved
        // here.
        GameManager.CurrentGameState.NewFriendRequestsPending = false;
        SetCounter(GameManager.CurrentGameState.NewPendingFriendRequests);
    }

    /// <summary>
    /// Zero empties the text. Otherwise, with 2 requests for example, the text becomes "+2" as the
    /// 1.35 scale-up starts, and the scale returns to 1 when it ends.
    /// </summary>
    private void SetCounter(int newFriends)
    {
        if (newFriends == 0)
        {
            _counter.text = string.Empty;
            return;
        }

        _counter.transform.DOScale(1.35f, 0.25f).SetEase(Ease.OutQuad).OnStart(() =>
        {
            _counter.text = "+" + newFriends;
        }).onComplete = () =>
        {
            _counter.transform.DOScale(1f, 0.25f).SetEase(Ease.InQuad);
        };
    }
}
