/*
 * Tracks a player's online duel challenges and friend lists on the GameSparks backend, and holds
 * the per-match answer state for a six-round quiz duel. The manager's listeners handle server
 * messages about challenges being issued, started, turn taken, won, lost, drawn, declined or
 * expired. Each one moves a challenge between the active, pending and finished lists in static
 * fields and raises a changed flag for other code to poll. Pending and finished lists are read
 * from and written back to GameManager.CurrentGameState, while active challenges are fetched from
 * the server once the user is authenticated. MultiplayerMatch scores answers for each player slot
 * and resolves which slot belongs to the local account.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Timers;
using SimpleJSON;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms.Impl;
using Timer = System.Timers.Timer;

/// <summary>
/// Scene-persistent singleton whose state lives almost entirely in static fields, so other code
/// reads the lists and flags without holding a reference to the instance.
/// </summary>
public class MultiplayerGameManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first instance to reach Start; any later instance destroys its own GameObject.
    /// </summary>
    public static MultiplayerGameManager Instance;

    /// <summary>
    /// Kept in step with ActiveChallengeObjects by the message handlers and Remove methods.
    /// AddNewActiveChallenge and the turn-taken handler add entries without changing it.
    /// </summary>
    public static int NumberOfActiveChallenges;

    public static List<ChallengeObject> ActiveChallengeObjects;
    public static List<FinishedChallengeObject> FinishedChallengeObjects;
    public static List<PendingGameObject> PendingChallengeObjects;

    public static List<GSData> PlayerFriends;
    public static List<GSData> PendingFriends;

    public static bool GrabbedLeaderboardData;
    public static bool MpLoaded;
    public static bool SpLoaded;
    public static bool MyDataLoaded;

    public static bool MpRanked;
    public static bool SpRanked;

    public static int SpRank;
    public static int SpScore;

    public static int MpRank;
    public static int MpScore;

    public static GSEnumerable<LeaderboardDataResponse._LeaderboardData> MpLeaderboardData;
    public static GSEnumerable<LeaderboardDataResponse._LeaderboardData> SpLeaderboardData;

    /// <summary>
    /// The changed flags below are only ever set to true in this class. They act as signals for
    /// other code, which must clear them once it has acted.
    /// </summary>
    public static bool ActiveChallengesChanged;
    public static bool FinishedChallengesChanged;
    public static bool PendingChallengesChanged;
    public static bool ExperiencePending;

    public static bool NewSocialFriendsLoaded;

    /// <summary>
    /// Message ids already processed, used so a message delivered more than once is applied only
    /// once. Nothing in this class removes entries.
    /// </summary>
    public static List<string> HandledMessages;

    public static bool IsMyMpTurn;
    
    public GameObject BigMultiplayerChallengeGameObject;

    public GameObject MultiplayerGameFriendGameObject;
    public GameObject MultiplayerGamePendingFriendGameObject;
    private static bool _awoken;

    private bool _awokenPriv;



    #region Awake, Initialize and InitializeMultiplayer

    /// <summary>
    /// The static _awoken guard stops a second copy from subscribing the listeners again or
    /// replacing the active list. Awake runs before Start, so a duplicate that Start later destroys
    /// is already skipped here.
    /// </summary>
    private void Awake()
    {
        if (HandledMessages == null)
        {
            HandledMessages = new List<string>();
        }

        if (_awoken || _awokenPriv)
            return;

        SubscribeToEvents();
        // The active list is created only here; the pending and finished lists are assigned in
        // Initialize, so handlers must not run before both have happened.
        ActiveChallengeObjects = new List<ChallengeObject>();
        _awoken = true;
        _awokenPriv = true;
    }

    // Use this for initialization
    private void Start()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Runs only on the surviving instance, so local data is loaded and the server is
            // queried once per session.
            Initialize();
        }
        else
        {
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// Loads stored pending and finished challenges, then fetches active ones. If the user is not
    /// yet authenticated, the fetch is deferred to the login event instead.
    /// </summary>
    private void Initialize()
    {
        
        NumberOfActiveChallenges = 0;
        LoadLocalData();
        // A stored count of wins not yet turned into experience makes ExperiencePending true again
        // at startup.
        if (GameManager.CurrentGameState.PendingMultiplayerWins > 0)
        {
            ExperiencePending = true;
        }

        if (GSAuthentication.Authenticated)
        {
            StartMultiplayerMode();
        }
        else
        {
            CustomEventDelegator.userHasLoggedIn += StartMultiplayerMode;
        }
    }

  

    #endregion

    #region Listeners

    private void SubscribeToEvents()
    {
        ChallengeWonMessage.Listener += this.ActOnChallengeWonMessage;
        ChallengeLostMessage.Listener += this.ActOnChallengeLostMessage;
        ChallengeDrawnMessage.Listener += this.ActOnChallengeDrawnMessage;
        ChallengeIssuedMessage.Listener += this.ActOnChallengeIssuedMessage;
        ChallengeDeclinedMessage.Listener += this.ActOnChallengeDeclinedMessage;
        ChallengeExpiredMessage.Listener += this.ActOnChallengeExpiredMessage;
        ChallengeStartedMessage.Listener += this.ActOnChallengeStartedMessage;
        ChallengeTurnTakenMessage.Listener += this.ActOnChallengeTurnTakenMessage;
        ScriptMessage.Listener += this.ActOnScriptMessage;
    }

    /// <summary>
    /// Handles backend script messages by their ExtCode. A friend being accepted or a new friend
    /// request reloads the friend lists. A request also bumps the persisted unseen-request counter
    /// before reloading. A declined friend message is recorded as handled and otherwise ignored.
    /// </summary>
    private void ActOnScriptMessage(ScriptMessage obj)
    {
        if (HandledMessages.Contains(obj.MessageId))
        {
            return;
        }

        HandledMessages.Add(obj.MessageId);
        switch (obj.ExtCode)
        {
            case "friendAcceptedMessage":
                LoadSocialFriends();
                break;

            case "friendDeclinedMessage":
                break;

            case "friendRequestMessage":
                GameManager.CurrentGameState.NewPendingFriendRequests++;
                GameManager.CurrentGameState.NewFriendRequestsPending = true;
                GameManager.CurrentGameState.Save();
                LoadSocialFriends();
                break;
        }
    }

    /// <summary>
    /// Removes the expired challenge from the first list that holds it, searching active, then
    /// finished, then pending. Only the active case lowers NumberOfActiveChallenges. Returning
    /// right after Remove ends the foreach before the changed list is iterated again.
    /// </summary>
    private void ActOnChallengeExpiredMessage(ChallengeExpiredMessage obj)
    {
        if (HandledMessages.Contains(obj.MessageId))
        {
            return;
        }

        HandledMessages.Add(obj.MessageId);

        foreach (var challenge in ActiveChallengeObjects)
        {
            if (challenge.GetChallengeId().Equals(obj.Challenge.ChallengeId))
            {
                ActiveChallengeObjects.Remove(challenge);
                NumberOfActiveChallenges--;
                ActiveChallengesChanged = true;
                return;
            }
        }

        foreach (var challenge in FinishedChallengeObjects)
        {
            if (challenge.ChallengeId.Equals(obj.Challenge.ChallengeId))
            {
                FinishedChallengeObjects.Remove(challenge);
                FinishedChallengesChanged = true;
                return;
            }
        }

        foreach (var challenge in PendingChallengeObjects)
        {
            if (challenge.ChallengeId.Equals(obj.Challenge.ChallengeId))
            {
                PendingChallengeObjects.Remove(challenge);
                PendingChallengesChanged = true;
                return;
            }
        }
    }

    /// <summary>
    /// Marks it as the local player's turn, then replaces the stored challenge with the server's
    /// newer copy, or adds it if it is untracked.
    /// </summary>
    private void ActOnChallengeTurnTakenMessage(ChallengeTurnTakenMessage message)
    {
        if (HandledMessages.Contains(message.MessageId))
        {
            return;
        }

        HandledMessages.Add(message.MessageId);
        
        // IsMyMpTurn is set only when the active scene's build index is 0, 1, 2 or 6; in any other
        // scene it keeps its value.
        int activeSceneBuildIndex = SceneManager.GetActiveScene().buildIndex;
		switch (activeSceneBuildIndex)
        {
            case 0:
                IsMyMpTurn = true;
                break;

            case 1:
                IsMyMpTurn = true;
                break;

            case 2:
                IsMyMpTurn = true;
                break;

            case 6:
                IsMyMpTurn = true;
                break;
        }

        foreach (var challenge in ActiveChallengeObjects)
        {
            if (challenge.GetChallengeId().Equals(message.Challenge.ChallengeId))
            {
                ActiveChallengeObjects.Remove(challenge);
                // Replacement appends at the end, so the challenge's position in the list changes.
                ActiveChallengeObjects.Add(new ChallengeObject(message.Challenge));
                ActiveChallengesChanged = true;
                return;
            }
        }

        ActiveChallengeObjects.Add(new ChallengeObject(message.Challenge));
        ActiveChallengesChanged = true;
    }

    /// <summary>
    /// Replaces an already tracked challenge with the fresh copy without counting it again. Only an
    /// untracked challenge raises NumberOfActiveChallenges.
    /// </summary>
    private void ActOnChallengeStartedMessage(ChallengeStartedMessage message)
    {
        if (HandledMessages.Contains(message.MessageId))
        {
            return;
        }

        HandledMessages.Add(message.MessageId);

        foreach (var challenge in ActiveChallengeObjects)
        {
            if (challenge.GetChallengeId().Equals(message.Challenge.ChallengeId))
            {
                ActiveChallengeObjects.Remove(challenge);
                ActiveChallengeObjects.Add(new ChallengeObject(message.Challenge));
                ActiveChallengesChanged = true;
                return;
            }
        }

        NumberOfActiveChallenges++;
		ActiveChallengeObjects.Add(new ChallengeObject(message.Challenge));
		ActiveChallengesChanged = true;
    }

    /// <summary>
    /// Drops the declined challenge from the active list if present. The changed flag is raised
    /// even when no entry matched.
    /// </summary>
    private void ActOnChallengeDeclinedMessage(ChallengeDeclinedMessage message)
    {
        if (HandledMessages.Contains(message.MessageId))
        {
            return;
        }

        HandledMessages.Add(message.MessageId);

        foreach (var challenge in ActiveChallengeObjects)
        {
            if (challenge.GetChallengeId().Equals(message.Challenge.ChallengeId))
            {
                ActiveChallengeObjects.Remove(challenge);
                NumberOfActiveChallenges--;
                break;
            }
        }

        ActiveChallengesChanged = true;
    }

    /// <summary>
    /// Adds an incoming challenge to the pending list and persists that list.
    /// </summary>
    private void ActOnChallengeIssuedMessage(ChallengeIssuedMessage message)
    {
        if (HandledMessages.Contains(message.MessageId))
        {
            return;
        }

        HandledMessages.Add(message.MessageId);

        // The pending list is held at nine. When it holds nine, the oldest entry (index 0) is
        // declined on the server, with the response ignored, and removed before the new one is
        // appended.
        if (PendingChallengeObjects.Count == 9)
        {
            new DeclineChallengeRequest().SetChallengeInstanceId(PendingChallengeObjects[0].ChallengeId).Send((response) => { });
            PendingChallengeObjects.RemoveAt(0);
        }

        PendingChallengeObjects.Add(new PendingGameObject(new ChallengeObject(message.Challenge)));
        GameManager.CurrentGameState.SetPendingChallengeObjects(PendingChallengeObjects);
        
        // The new-games flag is raised only for build indexes 0, 1, 2 and 6.
        int activeSceneBuildIndex = SceneManager.GetActiveScene().buildIndex;
        switch (activeSceneBuildIndex)
        {
            case 0:
                GameManager.CurrentGameState.NewMultiplayerGamesPending = true;
                break;

            case 1:
                GameManager.CurrentGameState.NewMultiplayerGamesPending = true;
                break;

            case 2:
                GameManager.CurrentGameState.NewMultiplayerGamesPending = true;
                break;

            case 6:
                GameManager.CurrentGameState.NewMultiplayerGamesPending = true;
                break;
        }

        PendingChallengesChanged = true;
    }

    /// <summary>
    /// The drawn, lost and won handlers share one pattern. Each bumps the unseen-finished counter,
    /// removes the challenge from the active list and count, and appends it to the finished list,
    /// which is persisted.
    /// </summary>
    private void ActOnChallengeDrawnMessage(ChallengeDrawnMessage message)
    {
        if (HandledMessages.Contains(message.MessageId))
        {
            return;
        }

        HandledMessages.Add(message.MessageId);

        GameManager.CurrentGameState.NewFinishedMultiplayerGames++;
        GameManager.CurrentGameState.NewMultiplayerGamesPending = true;


        foreach (var challenge in ActiveChallengeObjects)
        {
            if (challenge.GetChallengeId().Equals(message.Challenge.ChallengeId))
            {
                NumberOfActiveChallenges--;
                ActiveChallengeObjects.Remove(challenge);
                break;
            }
        }

        // When the finished list holds nine, the oldest entry is dropped first, so the list stays
        // at nine.
        if (FinishedChallengeObjects.Count == 9)
        {
            FinishedChallengeObjects.RemoveAt(0);
        }

        FinishedChallengeObjects.Add(new FinishedChallengeObject(new ChallengeObject(message.Challenge)));
        GameManager.CurrentGameState.SetFinishedChallengeObjects(FinishedChallengeObjects);
        ActiveChallengesChanged = true;
        FinishedChallengesChanged = true;
    }

    private void ActOnChallengeLostMessage(ChallengeLostMessage message)
    {
        if (HandledMessages.Contains(message.MessageId))
        {
            return;
        }

        HandledMessages.Add(message.MessageId);

        GameManager.CurrentGameState.NewFinishedMultiplayerGames++;
        GameManager.CurrentGameState.NewMultiplayerGamesPending = true;

        foreach (var challenge in ActiveChallengeObjects)
        {
            if (challenge.GetChallengeId().Equals(message.Challenge.ChallengeId))
            {
                NumberOfActiveChallenges--;
                ActiveChallengeObjects.Remove(challenge);
                break;
            }
        }

        if (FinishedChallengeObjects.Count == 9)
        {
            FinishedChallengeObjects.RemoveAt(0);
        }

        FinishedChallengeObjects.Add(new FinishedChallengeObject(new ChallengeObject(message.Challenge)));
        GameManager.CurrentGameState.SetFinishedChallengeObjects(FinishedChallengeObjects);
        FinishedChallengesChanged = true;
        ActiveChallengesChanged = true;
    }

    /// <summary>
    /// Besides the shared finished-game steps, a win adds to the persisted pending-win count and
    /// sets ExperiencePending, which Initialize also restores from that count.
    /// </summary>
    private void ActOnChallengeWonMessage(ChallengeWonMessage message)
    {
        if (HandledMessages.Contains(message.MessageId))
        {
            return;
        }

        HandledMessages.Add(message.MessageId);

        GameManager.CurrentGameState.PendingMultiplayerWins++;
        GameManager.CurrentGameState.NewFinishedMultiplayerGames++;
        GameManager.CurrentGameState.NewMultiplayerGamesPending = true;
        ExperiencePending = true;

        foreach (var challenge in ActiveChallengeObjects)
        {
            if (challenge.GetChallengeId().Equals(message.Challenge.ChallengeId))
            {
                NumberOfActiveChallenges--;
                ActiveChallengeObjects.Remove(challenge);
                break;
            }
        }

        if (FinishedChallengeObjects.Count == 9)
        {
            FinishedChallengeObjects.RemoveAt(0);
        }

        FinishedChallengeObjects.Add(new FinishedChallengeObject(new ChallengeObject(message.Challenge)));
        GameManager.CurrentGameState.SetFinishedChallengeObjects(FinishedChallengeObjects);
        ActiveChallengesChanged = true;
        FinishedChallengesChanged = true;
    }

    #endregion

    /// <summary>
    /// Both lists come from GameManager.CurrentGameState, so it must be loaded before this runs.
    /// </summary>
    private void LoadLocalData()
    {
        LoadLocallyStoredFinishedChallenges();
        LoadLocallyStoredPendingChallenges();
    }

    private void StartMultiplayerMode()
    {
        GetChallengesFromGamesparks();
    }

    private void LoadLocallyStoredPendingChallenges()
    {
        PendingChallengeObjects = GameManager.CurrentGameState.PendingChallengeObjects;
    }

    private void LoadLocallyStoredFinishedChallenges()
    {
        FinishedChallengeObjects = GameManager.CurrentGameState.FinishedGamesChallengeObjects;
    }

    private bool ChallengeIsInActiveChallenges(string challengeId)
    {
        foreach (var challengeObject in ActiveChallengeObjects)
        {
            if (challengeObject.GetChallengeId().Equals(challengeId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Requests the player's "duel" challenges in the RUNNING or ISSUED state. The request is
    /// durable, so it can be sent later if offline. On an error response nothing changes, and the
    /// version handling that sets MultiplayerModeBooted does not run.
    /// </summary>
    public void GetChallengesFromGamesparks()
    {
        new ListChallengeRequest().SetShortCode("duel").SetStates(new List<string>() { "RUNNING", "ISSUED" }).SetDurable(true).Send((response) =>
        {
            if (!response.HasErrors)
            {
                foreach (var challenge in response.ChallengeInstances)
                {
                    // The counter rises only for challenges not yet tracked, so it keeps matching
                    // the list.
                    if (!ChallengeIsInActiveChallenges(challenge.ChallengeId))
                    {
                        NumberOfActiveChallenges++;
                        ActiveChallengeObjects.Add(new ChallengeObject(challenge));
                    }
                }

                ActiveChallengesChanged = true;

                HandleGsVersionData(response);
            }
        });
    }


    /// <summary>
    /// Called only after a successful challenge list.
    /// </summary>
    private void HandleGsVersionData(ListChallengeResponse response)
    {
        // The backend names the country data version that duels need, since rounds are exchanged
        // by index; the data is loaded again against it, and older data is downloaded first.
        if (response.ScriptData != null && response.ScriptData.GetInt("countryVersion") != null)
        {
            // GetInt yields a nullable int, which is checked above before this cast.
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.TargetCountryVersion, (int)response.ScriptData.GetInt("countryVersion"));
        }
        GameManager.ReInitializeQuestionData();
        GameManager.CorrectBuildVersion = true;
        // Multiplayer is ready only when both the country and item data report good; either one
        // false leaves it false.
        GameManager.DataReadyForMultiplayer = GameManager.RunningGoodCountryData && GameManager.RunningGoodItemData;
        GameManager.MultiplayerModeBooted = true;
    }

    /// <summary>
    /// Unlike the message handlers, this does not change NumberOfActiveChallenges or check for
    /// duplicates.
    /// </summary>
    public static void AddNewActiveChallenge(ChallengeObject challengeObject)
    {
        ActiveChallengeObjects.Add(challengeObject);
        ActiveChallengesChanged = true;
    }

    /// <summary>
    /// Matches by ChallengeId rather than by reference. When nothing matches, it does nothing and
    /// does not persist.
    /// </summary>
    public static void RemovePendingChallenge(PendingGameObject pendingObject)
    {
        foreach (var obj in PendingChallengeObjects)
        {
            if (obj.ChallengeId.Equals(pendingObject.ChallengeId))
            {
                PendingChallengeObjects.Remove(obj);
                PendingChallengesChanged = true;
                GameManager.CurrentGameState.SetPendingChallengeObjects(PendingChallengeObjects);
                return;
            }
        }
    }

    /// <summary>
    /// The two finished-list removers differ only in taking a raw id or a ChallengeObject. Both
    /// persist the list and raise the flag only when an entry was found.
    /// </summary>
    public static void RemoveFinishedChallengeById(string challengeId)
    {
        foreach (var obj in FinishedChallengeObjects)
        {
            if (obj.ChallengeId.Equals(challengeId))
            {
                FinishedChallengeObjects.Remove(obj);
                GameManager.CurrentGameState.SetFinishedChallengeObjects(FinishedChallengeObjects);
                FinishedChallengesChanged = true;
                return;
            }
        }
    }

    public static void RemoveFinishedChallenge(ChallengeObject currentGamesparksChallenge)
    {
        foreach (var obj in FinishedChallengeObjects)
        {
            if (obj.ChallengeId.Equals(currentGamesparksChallenge.GetChallengeId()))
            {
                FinishedChallengeObjects.Remove(obj);
                GameManager.CurrentGameState.SetFinishedChallengeObjects(FinishedChallengeObjects);
                FinishedChallengesChanged = true;
                return;
            }
        }
    }

    /// <summary>
    /// Lowers the counter only when a matching entry is found, so calling it twice for one
    /// challenge counts it once.
    /// </summary>
    public static void RemoveActiveChallenge(ChallengeObject currentGamesparksChallenge)
    {
        foreach (var obj in ActiveChallengeObjects)
        {
            if (obj.GetChallengeId().Equals(currentGamesparksChallenge.GetChallengeId()))
            {
                ActiveChallengeObjects.Remove(obj);
                NumberOfActiveChallenges--;
                ActiveChallengesChanged = true;
                return;
            }
        }
    }
#region PlayerChallengesChecker
    /// <summary>
    /// True when the id is either the challenger or the challenged player of any active challenge.
    /// An empty active list gives false.
    /// </summary>
    public static bool InBattleWithPlayerId(string id)
    {
        foreach (var chall in ActiveChallengeObjects)
        {
            if (chall.GetChallengerId().Equals(id))
            {
                return true;
            }
            if (chall.GetChallengedId().Equals(id))
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region FriendsChecker


    /// <summary>
    /// Asks the backend event "GetPlayerFriends" for accepted and pending friends. On an error, or
    /// a failed send, the previous lists stay as they were, and NewSocialFriendsLoaded is not set.
    /// </summary>
    public static void LoadSocialFriends()
    {
        new LogEventRequest().SetEventKey("GetPlayerFriends").SetDurable(true).Send((success) =>
        {
            if (success.HasErrors) { return; }
            PlayerFriends = success.ScriptData.GetGSDataList("friendsList");
            PendingFriends = success.ScriptData.GetGSDataList("pendingList");
            NewSocialFriendsLoaded = true;
        }, (error) =>  { });
    }
    #endregion
}

/// <summary>
/// One duel's state: six quiz rounds, and one answer slot per round for each player.
/// </summary>
[Serializable]
public class MultiplayerMatch
{

    /// <summary>
    /// The numeric values match the codes 1 and 2 used in the match JSON arrays read by
    /// InitializeWithJson.
    /// </summary>
    public enum Answer
    {
        NotAnswered = 0,
        CorrectAnswer = 1,
        WrongAnswer = 2
    }

    public QuizRound[] RoundsToPlay;

    /// <summary>
    /// Indexed by question slot, 0 to 5, and filled with NotAnswered by default.
    /// </summary>
    public Answer[] PlayerOneAnswers = new Answer[6];
    public Answer[] PlayerTwoAnswers = new Answer[6];

    /// <summary>
    /// The account that created the match. Every local/opponent lookup compares
    /// GSAuthentication.AccountId against it, and any other account is treated as player two.
    /// </summary>
    public string PlayerOneId;
    public bool PlayerOneUsedHint;
    public bool PlayerTwoUsedHint;

    /// <summary>
    /// Starts at 1; IsGameFinished treats 7 as the end, after six advances.
    /// </summary>
    public int CurrentRound;
    public int QuestionsPerRound;

    public int NextQuestion;

    public int PlayerOneScore;
    public int PlayerTwoScore;

    /// <summary>
    /// Builds a new match where the local account is player one.
    /// </summary>
    public void InitializeEmpty()
    {
        PlayerOneScore = 0;
        PlayerTwoScore = 0;
        
        RoundsToPlay = new QuizRound[6];

        PlayerOneUsedHint = false;
        PlayerTwoUsedHint = false;

        PlayerOneId = GSAuthentication.AccountId;

        for (int i = 0; i < RoundsToPlay.Length; i++)
        {
            // Random.Next's upper bound is exclusive, so each round gets a question type from 0 to
            // 3.
            RoundsToPlay[i] = new QuizRound((GameManager.QuestionType)GameManager.RandomGenerator.Next(0, 4));
        }
        
        CurrentRound = 1;
        QuestionsPerRound = 3;
        NextQuestion = 0;
    }

    /// <summary>
    /// Restores a match from its JSON form. Keys: p1 (player one id), p1a and p2a (answer codes), r
    /// (round), pr (questions per round), nq (next question), h1 and h2 (hint flags) and q (round
    /// data).
    /// </summary>
    public void InitializeWithJson(JSONNode matchJsonNode)
    {
        PlayerOneScore = 0;
        PlayerTwoScore = 0;
        RoundsToPlay = new QuizRound[6];
        PlayerOneId = (string) matchJsonNode["p1"];
        var p1List = matchJsonNode["p1a"];
        // Scores are rebuilt by counting correct codes. For example, p1a of [1,2,1] gives Correct,
        // Wrong, Correct and PlayerOneScore 2. Any code other than 1 or 2 becomes NotAnswered, and
        // slots beyond the list's length are not written.
        for (int i = 0; i < p1List.Count; i++)
        {
            if (p1List[i] == 1)
            {
                PlayerOneAnswers[i] = Answer.CorrectAnswer;
                PlayerOneScore++;
            }
            else if (p1List[i] == 2)
            {
                PlayerOneAnswers[i] = Answer.WrongAnswer;
            }
            else
            {
                PlayerOneAnswers[i] = Answer.NotAnswered;
            }
        }

        var p2List = matchJsonNode["p2a"];
        for (int i = 0; i < p2List.Count; i++)
        {
            if (p2List[i] == 1)
            {
                PlayerTwoAnswers[i] = Answer.CorrectAnswer;
                PlayerTwoScore++;
            }
            else if (p2List[i] == 2)
            {
                PlayerTwoAnswers[i] = Answer.WrongAnswer;
            }
            else
            {
                PlayerTwoAnswers[i] = Answer.NotAnswered;
            }
        }

        CurrentRound = (int) matchJsonNode["r"];
        QuestionsPerRound = (int) matchJsonNode["pr"];
        NextQuestion = (int) matchJsonNode["nq"];
        // A hint flag counts as used only when its value equals 1; a missing key or any other
        // value gives false.
        if (matchJsonNode["h1"] == 1)
        {
            PlayerOneUsedHint = true;
        }
        else
        {
            PlayerOneUsedHint = false;
        }

        if (matchJsonNode["h2"] == 1)
        {
            PlayerTwoUsedHint = true;
        }
        else
        {
            PlayerTwoUsedHint = false;
        }

        // Each round is rebuilt from its JSON entry, up to the list's length.
        var roundIdList = matchJsonNode["q"];
        for (int i = 0; i < roundIdList.Count; i++)
        {
            RoundsToPlay[i] = new QuizRound(roundIdList[i]);
        }
    }


    /// <summary>
    /// Returns the hint flag of whichever slot the local account occupies.
    /// </summary>
    public bool GetHintUsageStatus()
    {
        if (GSAuthentication.AccountId.Equals(PlayerOneId))
        {
            return PlayerOneUsedHint;
        }

        return PlayerTwoUsedHint;
    }

    public void UseHint()
    {
        if (GSAuthentication.AccountId.Equals(PlayerOneId))
        {
            PlayerOneUsedHint = true;
            return;
        }

        PlayerTwoUsedHint = true;
    }

    /// <summary>
    /// If participantId is the local account, returns that account's own answer. For any other id,
    /// it returns the local player's opponent's answer, whatever that id is. For example, with the
    /// local account as player one and the other player's id, it reads PlayerTwoAnswers.
    /// </summary>
    public Answer GetAnswerResult(int answerId, string participantId)
    {
        if (participantId.Equals(GSAuthentication.AccountId))
        {
            if (participantId.Equals(PlayerOneId))
            {
                return PlayerOneAnswers[answerId];
            }

            return PlayerTwoAnswers[answerId];
        }

        if (PlayerOneId.Equals(GSAuthentication.AccountId))
        {
            return PlayerTwoAnswers[answerId];
        }

        return PlayerOneAnswers[answerId];
    }

    /// <summary>
    /// Writes into slot NextQuestion, so NextQuestion must already point at the question being
    /// answered.
    /// </summary>
    public void SetAnswerResult(bool correct)
    {
        if (GSAuthentication.AccountId.Equals(PlayerOneId))
        {
            if (correct)
            {
                PlayerOneAnswers[NextQuestion] = Answer.CorrectAnswer;
                PlayerOneScore++;
            }
            else
            {
                PlayerOneAnswers[NextQuestion] = Answer.WrongAnswer;
            }

            return;
        }

        if (correct)
        {
            PlayerTwoAnswers[NextQuestion] = Answer.CorrectAnswer;
            PlayerTwoScore++;
        }
        else
        {
            PlayerTwoAnswers[NextQuestion] = Answer.WrongAnswer;
        }
    }

    /// <summary>
    /// Moves CurrentRound on only once both players have answered slot NextQuestion. If it ran
    /// after CalculateNextQuestion had already counted that slot, it would check the next, still
    /// unanswered slot instead.
    /// </summary>
    public void AdvanceRound()
    {
        Debug.Log("Checking if both player answered round " + NextQuestion);
        if (PlayerOneAnswers[NextQuestion] != Answer.NotAnswered && PlayerTwoAnswers[NextQuestion] != Answer.NotAnswered)
        {
            CurrentRound++;
            Debug.Log("Check is true, advancing round to " + NextQuestion);
        }
    }

    /// <summary>
    /// Counts slots that both players have answered, rather than finding the first gap. For
    /// example, with slots 0 and 1 answered by both and slot 2 by one player, NextQuestion becomes
    /// 2.
    /// </summary>
    public void CalculateNextQuestion()
    {
        NextQuestion = 0;
        for (int i = 0; i < PlayerOneAnswers.Length; i++)
        {
            if (PlayerOneAnswers[i] != Answer.NotAnswered && PlayerTwoAnswers[i] != Answer.NotAnswered)
            {
                NextQuestion++;
            }
        }
    }

    /// <summary>
    /// Only an exact value of 7 ends the game.
    /// </summary>
    public bool IsGameFinished()
    {
        if (CurrentRound == 7)
        {
            return true;
        }

        return false;
    }

    public int GetLocalScore()
    {
        if (GSAuthentication.AccountId.Equals(PlayerOneId))
        {
            return PlayerOneScore;
        }

        return PlayerTwoScore;
    }

    /// <summary>
    /// The mirror of GetLocalScore: returns the score of the slot the local account does not
    /// occupy.
    /// </summary>
    public int GetOpponentScore()
    {
        if (!GSAuthentication.AccountId.Equals(PlayerOneId))
        {
            return PlayerOneScore;
        }

        return PlayerTwoScore;
    }
}
