/*
 * Shows a leaderboard screen with a multiplayer-wins tab and a single-player high-score tab, plus
 * the player's own rank row, using static fields on MultiplayerGameManager as a shared cache.
 * Start renders the cache at once if every flag says it is filled. Otherwise it shows a loading
 * prefab, clears the three load flags, sends three GameSparks requests and polls until their
 * callbacks set the flags back to true. Error callbacks open a connection modal whose callback
 * tears this screen down. Closing plays a punch tween and then destroys the object, first killing
 * the polling coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using I2.Loc;
using MovementEffects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class LeaderboardManager : MonoBehaviour
{


    /// <summary>
    /// Passed to LeaderboardEntry.SetupEntry to say which board a row comes from.
    /// </summary>
    public enum EntryType
    {
        Singleplayer,
        Multiplayer
    }


    public GameObject MultiPlayerPanelGameObject;
    public GameObject SinglePlayerPanelGameObject;
    public GameObject MultiplayerContainerGameObject;
    public GameObject SingleplayerContainerGameObject;
    public GameObject MyScoreGameObject;
    public Button SinglePlayerButton;
    public Button MultiplayerButton;
    public Button CloseLeaderboardButton;
    public TextMeshProUGUI MyScore;
    public TextMeshProUGUI MyRank;
    public TextMeshProUGUI MyName;
    public GameObject LeaderboardEntryPrefab;

    /// <summary>
    /// Stays null on the cached path, since no loading screen is created there.
    /// </summary>
    private GameObject _loadingGameObject;
    /// <summary>
    /// Handle of the WaitForAllData poll, killed in every path that destroys this object.
    /// </summary>
    private CoroutineHandle _loadingCoroutine;


    // Use this for initialization
    private void Start()
    {
        // The cached path needs all four flags, and GrabbedLeaderboardData only becomes true after
        // one full load finishes in WaitForAllData.
        if (MultiplayerGameManager.MpLoaded &&
            MultiplayerGameManager.SpLoaded &&
            MultiplayerGameManager.MyDataLoaded &&
            MultiplayerGameManager.GrabbedLeaderboardData)
        {
            DisplayAllLeaderboardData();
        }
        else
        {
            DisplayLoadingScreen();
            // The flags are cleared before any request is sent, so the poll cannot pass on stale
            // true values from an earlier load.
            MultiplayerGameManager.MpLoaded = false;
            MultiplayerGameManager.SpLoaded = false;
            MultiplayerGameManager.MyDataLoaded = false;
            RequestAllLeaderboardData();
            // CancelWith ties the coroutine to this object's lifetime, on top of the explicit
            // kills elsewhere.
            _loadingCoroutine = Timing.RunCoroutine(WaitForAllData().CancelWith(gameObject));
        }

        // Buttons are wired on both paths, so the tabs also work while data is still loading.
        MapButtons();
    }

    private void DisplayLoadingScreen()
    {
        // Parenting under this object means the loading screen is destroyed together with the
        // leaderboard.
        _loadingGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)),
            gameObject.transform) as GameObject;

        if (_loadingGameObject != null)
        {
            // The callback that LoadingScreenHandler receives abandons the load: it stops the poll
            // and destroys the whole screen.
            _loadingGameObject.GetComponent<LoadingScreenHandler>().SetupLoadingScreen(() =>
            {
                Timing.KillCoroutines(_loadingCoroutine);
                Destroy(gameObject);
            }, 5);
        }
    }

    private void MapButtons()
    {
        // The pressed tab is made non-interactable to mark it as selected, the other tab is
        // re-enabled, and the own-score row is refilled for the newly shown board.
        SinglePlayerButton.onClick.AddListener(delegate
        {
            QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
            SinglePlayerButton.interactable = false;
            MultiplayerButton.interactable = true;
            SinglePlayerPanelGameObject.SetActive(true);
            MultiPlayerPanelGameObject.SetActive(false);
            SetMySinglePlayerScore();
        });
        MultiplayerButton.onClick.AddListener(delegate
        {
            QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
            MultiplayerButton.interactable = false;
            SinglePlayerButton.interactable = true;
            MultiPlayerPanelGameObject.SetActive(true);
            SinglePlayerPanelGameObject.SetActive(false);
            SetMyMultiplayerScore();
        });
        CloseLeaderboardButton.onClick.AddListener(PunchButton);
    }

    private void PunchButton()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // A negative punch briefly shrinks the button. CloseLeaderboard runs only from onComplete,
        // so the screen closes about 0.4 s after the press.
        CloseLeaderboardButton.transform.DOPunchScale(new Vector3(-.1f, -.1f, -.1f), .4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = CloseLeaderboard;
    }

    private void CloseLeaderboard()
    {
        // The poll is killed before Destroy so it cannot try to render into a destroyed object.
        Timing.KillCoroutines(_loadingCoroutine);
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    private void SetMyMultiplayerScore()
    {
        // With MpRank 7 the row reads "Pos: #7". An unranked player gets the row hidden rather
        // than left with old text.
        if (MultiplayerGameManager.MpRanked)
        {
            MyRank.text = "Pos: #" + MultiplayerGameManager.MpRank;
            MyScore.text = ScriptLocalization.Wins + ": " + MultiplayerGameManager.MpScore;
            MyName.text = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Username);
            MyScoreGameObject.SetActive(true);
        }
        else
        {
            MyScoreGameObject.SetActive(false);
        }
    }

    private void SetMySinglePlayerScore()
    {
        if (MultiplayerGameManager.SpRanked)
        {
            MyRank.text = "Pos: #" + MultiplayerGameManager.SpRank;
            MyScore.text = ScriptLocalization.Score + ": " + MultiplayerGameManager.SpScore;
            MyName.text = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Username);
            MyScoreGameObject.SetActive(true);
        }
        else
        {
            MyScoreGameObject.SetActive(false);
        }
    }

    private IEnumerator<float> WaitForAllData()
    {
        // The loop checks every 0.1 s and has no timeout. A response with HasErrors leaves its
        // flag false, so polling goes on until the screen is closed.
        while (!MultiplayerGameManager.MpLoaded ||
               !MultiplayerGameManager.SpLoaded ||
               !MultiplayerGameManager.MyDataLoaded)
        {
            yield return Timing.WaitForSeconds(.1f);
        }

        {
            // Setting the global flag lets later openings of this screen take the cached path in
            // Start.
            MultiplayerGameManager.GrabbedLeaderboardData = true;
            DisplayAllLeaderboardData();
            if (_loadingGameObject != null)
            {
                _loadingGameObject.GetComponent<LoadingScreenHandler>().DeactivateLoadingScreen();
            }
        }
    }

    /// <summary>
    /// Each call adds new rows under the containers without clearing them. The single-player tab is
    /// the one shown first.
    /// </summary>
    private void DisplayAllLeaderboardData()
    {
        foreach (var leaderboardData in MultiplayerGameManager.MpLeaderboardData)
        {
            var go = Instantiate(LeaderboardEntryPrefab, MultiplayerContainerGameObject.transform);
            go.GetComponent<LeaderboardEntry>().SetupEntry(leaderboardData, EntryType.Multiplayer);
        }

        foreach (var leaderboardData in MultiplayerGameManager.SpLeaderboardData)
        {
            var go = Instantiate(LeaderboardEntryPrefab, SingleplayerContainerGameObject.transform);
            go.GetComponent<LeaderboardEntry>().SetupEntry(leaderboardData, EntryType.Singleplayer);
        }

        SetMySinglePlayerScore();
        SinglePlayerPanelGameObject.SetActive(true);
        SinglePlayerButton.interactable = false;
    }

    private void RequestAllLeaderboardData()
    {
        // Fetches the top 30 rows of the "mpwins" board, with a 5000 ms response limit.
        new LeaderboardDataRequest()
            .SetLeaderboardShortCode("mpwins")
            .SetEntryCount(30)
            .SetMaxResponseTimeInMillis(5000)
            .Send(response =>
                {
                    if (!response.HasErrors)
                    {
                        MultiplayerGameManager.MpLeaderboardData = response.Data;
                        MultiplayerGameManager.MpLoaded = true;
                    }
                }, error =>
                {
                    // The modal is parented under the object tagged "UIContainer", not under this
                    // screen, so destroying the screen does not take the modal with it. Its
                    // callback removes the modal's listeners, destroys the modal, stops the poll
                    // and destroys the screen.
                    var go = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                    if (go != null)
                    {
   go.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Connection_error_title, ScriptLocalization.Connection_error_text, null, null, true,
                            () =>
                            {
                                go.GetComponent<ModalScreenHandler>().RemoveListeners();
                                Destroy(go);
                                Timing.KillCoroutines(_loadingCoroutine);
                                Destroy(gameObject);
                            });
                    }
                });

        // Same pattern as above for the "sphighscore" board. Its data goes into the Sp fields and
        // sets SpLoaded.
        new LeaderboardDataRequest()
            .SetLeaderboardShortCode("sphighscore")
            .SetEntryCount(30)
            .SetMaxResponseTimeInMillis(5000)
            .Send(response =>
                {
                    if (!response.HasErrors)
                    {
                        MultiplayerGameManager.SpLeaderboardData = response.Data;
                        MultiplayerGameManager.SpLoaded = true;
                    }
                }, error =>
                {
                    var go = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                    if (go != null)
                    {
                        go.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Connection_error_title, ScriptLocalization.Connection_error_text, null, null, true,
                            () =>
                            {
                                go.GetComponent<ModalScreenHandler>().RemoveListeners();
                                Destroy(go);
                                Timing.KillCoroutines(_loadingCoroutine);
                                Destroy(gameObject);
                            });
                    }
                });

        // A single request fetches the player's own entries on both boards, which feed the rank
        // row rather than the lists.
        new GetLeaderboardEntriesRequest().SetLeaderboards(new List<string> {"mpwins", "sphighscore"})
            .SetMaxResponseTimeInMillis(5000)
            .Send(response =>
                {
                    if (!response.HasErrors)
                    {
                        if (response.BaseData.ContainsKey("sphighscore") && response.BaseData.GetGSData("sphighscore").ContainsKey("rank"))
                        {
                            var gsData = response.BaseData.GetGSData("sphighscore");
                            // GetInt returns a nullable value, and both rank and highscore must be
                            // present before the casts. If either is missing, SpRanked is left
                            // unchanged.
                            if (gsData.GetInt("rank") != null && gsData.GetInt("highscore") != null)
                            {
                                MultiplayerGameManager.SpRank = (int) gsData.GetInt("rank");
                                MultiplayerGameManager.SpScore = (int) gsData.GetInt("highscore");
                                MultiplayerGameManager.SpRanked = true;
                            }

                        }


                        if (response.BaseData.ContainsKey("mpwins") && response.BaseData.GetGSData("mpwins").ContainsKey("rank"))
                        {
                            var gsData = response.BaseData.GetGSData("mpwins");
                            // Multiplayer score is read from the "win" field, while single-player
                            // uses "highscore".
                            if (gsData.GetInt("rank") != null && gsData.GetInt("win") != null)
                            {
                                MultiplayerGameManager.MpRank = (int) gsData.GetInt("rank");
                                MultiplayerGameManager.MpScore = (int) gsData.GetInt("win");
                                MultiplayerGameManager.MpRanked = true;
                            }

                        }
                        // This flag is set even when the player has no entry on either board, so
                        // unranked players still get past the poll. Only the Ranked flags record
                        // whether a rank was found.
                        MultiplayerGameManager.MyDataLoaded = true;

                    }
                }, error =>
                {
                    // Same connection-error modal as the list requests. Whichever request fails
                    // first tears the screen down.
                    var go = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                    if (go != null)
                    {
                        go.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Connection_error_title, ScriptLocalization.Connection_error_text, null, null, true,
                            () =>
                            {
                                go.GetComponent<ModalScreenHandler>().RemoveListeners();
                                Destroy(go);
                                Timing.KillCoroutines(_loadingCoroutine);
                                Destroy(gameObject);
                            });
                    }
                });
    }
}
