/*
 * Runs the overview screen shown between rounds of a two-player quiz duel. It fills in names, rank
 * borders, the score, a correct or wrong mark for each of six rounds and the round titles, fading
 * each element in on a staggered schedule. It then sets the main button to rematch, play or wait,
 * based on the server challenge state. Start creates an empty match when none exists, then runs
 * the setters in a fixed order, because SetQuizNames reads the answer marks and clears
 * _isFirstRound before Start checks it. A rematch first accepts a pending challenge from the same
 * opponent, stops if one is already active, and otherwise creates and fetches a new private duel.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameSparks.Api.Requests;
using GameSparks.Core;
using I2.Loc;
using UnityEngine;
using GameSparks.Api.Responses;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class MultiplayerMatchOverviewController : MonoBehaviour
{
    /// <summary>
    /// Its listener and label are chosen in SetButtonAction: rematch when the challenge is
    /// complete, play when it is the local player's turn, otherwise disabled with a waiting label.
    /// </summary>
    public Button DoActionButton;
    public Button LeaveChallengeButton;
    public TextMeshProUGUI PlayerNameText;
    public TextMeshProUGUI OpponentNameText;
    public TextMeshProUGUI PlayerRankText;
    public TextMeshProUGUI OpponentRankText;
    public Image PlayerRankedBorderImage;
    public Image OpponentRankedBorderImage;
    /// <summary>
    /// Each of these three arrays is indexed by round number 0 to 5 and must hold at least six
    /// elements, because every loop below runs i from 0 to 5.
    /// </summary>
    public TextMeshProUGUI[] QuizModeTexts;
    public TextMeshProUGUI[] PlayerChoiceTexts;
    public TextMeshProUGUI[] OpponentChoiceTexts;
    public TextMeshProUGUI ScoreTMP;

    /// <summary>
    /// Applied to the check and cross marks in SetPlayerAnswers, one gradient per outcome.
    /// </summary>
    public TMP_ColorGradient CorrectColorGradient;
    public TMP_ColorGradient WrongColorGradient;

    /// <summary>
    /// Loading overlay created by RequestRematch and parented to this object; whichever callback
    /// ends the request chain destroys it.
    /// </summary>
    private GameObject _loadingScreenGameObject;
    /// <summary>
    /// Starts true and is cleared by SetQuizNames once any round shows marks for both players.
    /// Start reads it afterwards, so the battle announcement plays only when no round is finished
    /// on both sides.
    /// </summary>
    private bool _isFirstRound = true;

    private void Start()
    {
        // Gives the setters a match object to read when the screen opens with no match loaded.
        if (GameManager.CurrentMultiplayerMatch == null)
        {
            InitializeNewMatch();
        }

        ApplyCurrentMatchInfo();

        if (_isFirstRound) //This flag will be true if iit's the first time the match controller interface is opened, thus PlayBattleHasBegunAnnounce() will be called
        {
            QuizAudioPlayer.Instance.PlayBattleHasBegunAnnounce();
        }
    }

    private void InitializeNewMatch()
    {
        var newMatch = new MultiplayerMatch();
        newMatch.InitializeEmpty();
        GameManager.CurrentMultiplayerMatch = newMatch;
    }

    /// <summary>
    /// SetPlayerAnswers must run before SetQuizNames, which decides each round title from the mark
    /// texts written here.
    /// </summary>
    private void ApplyCurrentMatchInfo()
    {
        SetPlayerNames();
        SetPlayerRankings();
        SetScores();
        SetPlayerAnswers();
        SetQuizNames();
        SetButtonAction();
    }

    private void SetPlayerRankings()
    {
        var playerRank = GameManager.CurrentGameState.GetRankingLevel();
        var opponentRank = GameManager.CurrentGamesparksChallenge.GetOpponentRank();

        PlayerRankText.text = GetRankString(playerRank);
        OpponentRankText.text = GetRankString(opponentRank);

        PlayerRankedBorderImage.sprite = GetRankSprite(playerRank);
        OpponentRankedBorderImage.sprite = GetRankSprite(opponentRank);

        // DOFade with From animates alpha from 0 up to the image's current value, so the border
        // fades in over half a second.
        PlayerRankedBorderImage.DOFade(0f, 0.5f).From().SetEase(Ease.OutBack);
        OpponentRankedBorderImage.DOFade(0f, 0.5f).From().SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Loads the Unranked border first as the default, so rank 0 and any value outside 0 to 27 keep
    /// it. The independent checks cover disjoint ranges, so at most one replaces it: 1-5 Novice,
    /// 6-10 Apprentice, 11-15 Journeyman, 16-20 Expert, 21-25 Master, 26 Grandmaster, 27
    /// Challenger. For example, rank 13 gets Journeyman. A new sprite is built each call, covering
    /// the whole texture with a centred pivot.
    /// </summary>
    private Sprite GetRankSprite(int rank)
    {
        var rankImage = (Texture2D)Resources.Load("Borders/Unranked");

        if (rank == 0)
        {
            rankImage = (Texture2D)Resources.Load("Borders/Unranked");
        }

        if (rank == 26)
        {
            rankImage = (Texture2D)Resources.Load("Borders/Grandmaster");
        }

        if (rank == 27)
        {
            rankImage = (Texture2D)Resources.Load("Borders/Challenger");
        }

        if (rank >= 1 && rank <= 5)
        {
            rankImage = (Texture2D)Resources.Load("Borders/Novice");
        }

        if (rank >= 6 && rank <= 10)
        {
            rankImage = (Texture2D)Resources.Load("Borders/Apprentice");
        }

        if (rank >= 11 && rank <= 15)
        {
            rankImage = (Texture2D)Resources.Load("Borders/Journeyman");
        }

        if (rank >= 16 && rank <= 20)
        {
            rankImage = (Texture2D)Resources.Load("Borders/Expert");
        }

        if (rank >= 21 && rank <= 25)
        {
            rankImage = (Texture2D)Resources.Load("Borders/Master");
        }

        return Sprite.Create(rankImage, new Rect(0, 0, rankImage.width, rankImage.height), new Vector2(0.5f, 0.5f));
    }

    private string GetRankString(int rank)
    {
        if (rank == 0 || rank == 26 || rank == 27)
        {
            return string.Empty;
        }

        // Worked examples: 11 % 5 = 1 gives "I", 13 gives "III", 15 gives 0 and so "V". A negative
        // rank gives a negative remainder in C#, which falls to the empty default.
        switch (rank % 5)
        {
            case 0:
                return "V";
            case 1:
                return "I";
            case 2:
                return "II";
            case 3:
                return "III";
            case 4:
                return "IV";
            default:
                return string.Empty;
        }
    }

    private void SetPlayerAnswers()
    {
        // Six rounds are fixed. The local result is looked up by the authenticated account id, the
        // opponent's by the literal key "opponent".
        for (var i = 0; i < 6; i++)
        {
            var localAnswer = GameManager.CurrentMultiplayerMatch.GetAnswerResult(i, GSAuthentication.AccountId);

            switch (localAnswer)
            {
                // An unanswered round clears the glyph but leaves the gradient as it was, which is
                // unseen with no text.
                case MultiplayerMatch.Answer.NotAnswered:
                    PlayerChoiceTexts[i].text = string.Empty;
                    break;
                case MultiplayerMatch.Answer.CorrectAnswer:
                    PlayerChoiceTexts[i].text = "\uF00C"; //Filled check mark
                    PlayerChoiceTexts[i].colorGradientPreset = CorrectColorGradient;
                    break;
                case MultiplayerMatch.Answer.WrongAnswer:
                    PlayerChoiceTexts[i].text = "\uF00D"; //Filled X mark
                    PlayerChoiceTexts[i].colorGradientPreset = WrongColorGradient;
                    break;
            }

            var foeAnswer = GameManager.CurrentMultiplayerMatch.GetAnswerResult(i, "opponent");

            switch (foeAnswer)
            {
                case MultiplayerMatch.Answer.NotAnswered:
                    OpponentChoiceTexts[i].text = string.Empty;
                    break;
                case MultiplayerMatch.Answer.CorrectAnswer:
                    OpponentChoiceTexts[i].text = "\uF00C"; //Filled check mark
                    OpponentChoiceTexts[i].colorGradientPreset = CorrectColorGradient;
                    break;
                case MultiplayerMatch.Answer.WrongAnswer:
                    OpponentChoiceTexts[i].text = "\uF00D"; //Filled X mark
                    OpponentChoiceTexts[i].colorGradientPreset = WrongColorGradient;
                    break;
            }
        }

        // Staggers the fade-in by row: round i starts at 0.5 + 0.2 * i seconds, so round 6 starts
        // at 1.5 s and ends at 1.8 s. Both columns of a row share the same delay.
        var animcounter = 0.5f;

        for (var i = 0; i < 6; i++)
        {
            OpponentChoiceTexts[i].DOFade(0f, 0.3f).From().SetEase(Ease.OutBack).SetDelay(animcounter);
            PlayerChoiceTexts[i].DOFade(0f, 0.3f).From().SetEase(Ease.OutBack).SetDelay(animcounter);
            animcounter += 0.2f;
        }
    }

    private void SetScores()
    {
        var playerScore = GameManager.CurrentMultiplayerMatch.GetLocalScore();
        var opponentScore = GameManager.CurrentMultiplayerMatch.GetOpponentScore();

        // With scores 3 and 2 this renders as "3 : 2", with the colon drawn at 120 % size.
        ScoreTMP.text = "<color=#396AF9E0>"+playerScore + "</color> <size=120%>:</size> <color=#EA4040E0>" + opponentScore+"</color>"; //Blue for player, red for foe

        ScoreTMP.DOFade(0f, 0.5f).From().SetEase(Ease.OutBack).SetDelay(0.3f);
    }

    private void SetQuizNames()
    {
        for (var i = 0; i < 6; i++)
        {
            // A round keeps the generic localized "Round n" label until both players have a mark.
            // A text is empty only when that side's result was NotAnswered.
            if (PlayerChoiceTexts[i].text.Equals(string.Empty) || OpponentChoiceTexts[i].text.Equals(String.Empty))
            {
                QuizModeTexts[i].text = ScriptLocalization.Round + " " + (i + 1);
            }
            else
            {
                // Needs RoundsToPlay to hold an entry for every round already answered by both
                // sides.
                QuizModeTexts[i].text = GetQuizName(GameManager.CurrentMultiplayerMatch.RoundsToPlay[i].QuestionType);
                _isFirstRound = false;
            }
        }

        var animcounter = 0.5f;

        for (var i = 0; i < 6; i++)
        {
            QuizModeTexts[i].DOFade(0f, 0.3f).From().SetEase(Ease.OutBack).SetDelay(animcounter);
            animcounter += 0.2f;
        }
    }

    private void SetPlayerNames()
    {
        // The local account is either the challenger or the challenged player, so comparing the
        // challenger id to the authenticated id decides which name goes on the player side.
        if (GameManager.CurrentGamesparksChallenge.GetChallengerId().Equals(GSAuthentication.AccountId))
        {
            PlayerNameText.text = GameManager.CurrentGamesparksChallenge.GetChallengerName();
            OpponentNameText.text = GameManager.CurrentGamesparksChallenge.GetChallengedName();
        }
        else
        {
            PlayerNameText.text = GameManager.CurrentGamesparksChallenge.GetChallengedName();
            OpponentNameText.text = GameManager.CurrentGamesparksChallenge.GetChallengerName();
        }

        PlayerNameText.DOFade(0f, 0.5f).From().SetEase(Ease.OutBack);
        OpponentNameText.DOFade(0f, 0.5f).From().SetEase(Ease.OutBack);
    }

    private void SetButtonAction()
    {
        // Listeners are added, not replaced, and this runs once from Start, so each button gets
        // one action.
        LeaveChallengeButton.onClick.AddListener(PunchAndLeaveChallenge);
        // The buttons fade in last, at 1.8 s and 2 s, matching the end of the last round row's
        // animation at 1.8 s.
        DoActionButton.GetComponent<Image>().DOFade(0f, 0.5f).From().SetEase(Ease.OutBack).SetDelay(1.8f);
        DoActionButton.GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, 0.5f).From().SetEase(Ease.OutBack).SetDelay(1.8f);
        LeaveChallengeButton.GetComponent<Image>().DOFade(0f, 0.5f).From().SetEase(Ease.OutBack).SetDelay(2f);
        LeaveChallengeButton.GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, 0.5f).From().SetEase(Ease.OutBack).SetDelay(2f);

        // Three cases: a completed challenge offers a rematch and hides the leave button; if the
        // server names the local account as next player, the button starts the round; otherwise it
        // is disabled with a waiting label.
        if (GameManager.CurrentGamesparksChallenge.GetState().Equals("COMPLETE"))
        {
            LeaveChallengeButton.gameObject.SetActive(false);
            DoActionButton.onClick.AddListener(PunchAndRequestRematch);
            DoActionButton.GetComponentInChildren<TextMeshProUGUI>().text = ScriptLocalization.Rematch;
        }
        else if (GSAuthentication.AccountId.Equals(GameManager.CurrentGamesparksChallenge.GetNextPlayer()))
        {
            DoActionButton.onClick.AddListener(PunchAndStartRound);
            DoActionButton.GetComponentInChildren<TextMeshProUGUI>().text = ScriptLocalization.Play;
        }
        else
        {
            DoActionButton.interactable = false;
            DoActionButton.GetComponentInChildren<TextMeshProUGUI>().text = ScriptLocalization.Waiting;
        }
    }

    private void PunchAndLeaveChallenge()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // The scale punches inward by 0.1 on each axis for 0.4 s with 7 vibrations and elasticity
        // 0.3. The action is attached to onComplete, so it runs only after the animation ends.
        LeaveChallengeButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.OutBack).SetLoops(0).onComplete = LeaveChallenge;
    }

    private void PunchAndRequestRematch()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        DoActionButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.OutBack).SetLoops(0).onComplete = RequestRematch;
    }

    private void PunchAndStartRound()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();

        DoActionButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.OutBack).SetLoops(0).onComplete = StartCurrentRound;
    }

    /// <summary>
    /// Without an authenticated server session, shows a connection error modal whose callback
    /// removes its listeners, destroys it and returns to the main menu. Otherwise it loads the
    /// round scene.
    /// </summary>
    private void StartCurrentRound()
    {
        if (!GS.Authenticated)
        {
            GameObject tempModalPopup = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject))) as GameObject;
            tempModalPopup.transform.SetParent(GameObject.FindGameObjectWithTag("UIContainer").transform, false);
            tempModalPopup.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Connection_error_title, ScriptLocalization.Connection_error_text, null, null, true, () =>
            {
                tempModalPopup.GetComponent<ModalScreenHandler>().RemoveListeners();
                Destroy(tempModalPopup);
                SceneManagement.LoadMainMenu();
            });
        }
        else
        {
            SceneManagement.LoadMultiplayerQuizRound();
        }
    }

    private void RequestRematch()
    {
        // Disabled at once to block repeat requests. Each failure path in the request chain
        // enables it again.
        DoActionButton.interactable = false;

        if (!GS.Authenticated)
        {
            GameObject tempModalPopup = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject))) as GameObject;
            tempModalPopup.transform.SetParent(GameObject.FindGameObjectWithTag("UIContainer").transform, false);
            tempModalPopup.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Connection_error_title, ScriptLocalization.Connection_error_text, null, null, true, () =>
            {
                tempModalPopup.GetComponent<ModalScreenHandler>().RemoveListeners();
                Destroy(tempModalPopup);
                SceneManagement.LoadMainMenu();
            });
        }
        else
        {
            // Passing false to SetParent keeps the prefab's local layout under this controller
            // rather than its world position.
            _loadingScreenGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject))) as GameObject;
            _loadingScreenGameObject.transform.SetParent(gameObject.transform, false);

            string opponentId;

            // The opponent is whichever of the two participants is not the local account.
            if (GameManager.CurrentGamesparksChallenge.GetChallengerId().Equals(GSAuthentication.AccountId))
            {
                opponentId = GameManager.CurrentGamesparksChallenge.GetChallengedId();
            }
            else
            {
                opponentId = GameManager.CurrentGamesparksChallenge.GetChallengerId();
            }

            // A challenge the opponent has already sent is accepted rather than sending a second
            // one. Only the challenger id is compared, and the first match wins.
            var pendingChallenges = GameManager.CurrentGameState.PendingChallengeObjects;

            foreach (var pendingChallenge in pendingChallenges)
            {
                if (pendingChallenge.ChallengerId.Equals(opponentId))
                {
                    AcceptPendingRematch(pendingChallenge);
                    return;
                }
            }

            // An active challenge with this opponent in either role blocks a new one: the modal is
            // shown, the button restored, the overlay removed and the method stops.
            var activeChallenges = MultiplayerGameManager.ActiveChallengeObjects;

            foreach (var activeChallenge in activeChallenges)
            {
                if (activeChallenge.GetChallengedId().Equals(opponentId) || activeChallenge.GetChallengerId().Equals(opponentId))
                {
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ChallengeRunning);
                    }
                    DoActionButton.interactable = true;

                    if (_loadingScreenGameObject != null) { Destroy(_loadingScreenGameObject); }

                    return;
                }
            }

            // Reached only when no pending or active challenge involves this opponent.
            CreateNewChallenge(opponentId);
        }
    }


    private void AcceptPendingRematch(PendingGameObject pendingChallenge)
    {
        // On success, the finished challenge and the accepted pending entry are removed from the
        // local lists before the multiplayer menu reloads. Failures reported in the response and
        // in the error callback are handled alike: a challengeInstanceId error of "INVALID" shows
        // the invalid-challenge modal and drops the stale pending entry; anything else shows a
        // timeout.
        new AcceptChallengeRequest().SetChallengeInstanceId(pendingChallenge.ChallengeId).Send((response) =>
        {
            if (_loadingScreenGameObject != null) { Destroy(_loadingScreenGameObject); }

            if (!response.HasErrors)
            {
                MultiplayerGameManager.RemoveFinishedChallenge(GameManager.CurrentGamesparksChallenge);
                MultiplayerGameManager.RemovePendingChallenge(pendingChallenge);
                SceneManagement.LoadMultiplayerMenu();
            }
            else
            {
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
                        break;
                }
                DoActionButton.interactable = true;
            }
        }, (error) =>
        {
            if (_loadingScreenGameObject != null) { Destroy(_loadingScreenGameObject); }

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
                    break;
            }
            DoActionButton.interactable = true;
        });
    }

    private void CreateNewChallenge(string opponentId)
    {
        // The end time and the expiry time are both seven days from now, in UTC.
        var expiryTime = DateTime.UtcNow.AddDays(7);

        // Requests a private duel for exactly two players that starts by itself once the invited
        // opponent joins.
        new CreateChallengeRequest()
          .SetAccessType("PRIVATE")
          .SetAutoStartJoinedChallengeOnMaxPlayers(true)
          .SetChallengeShortCode("duel")
          .SetMaxPlayers(2)
          .SetMinPlayers(2)
          .SetEndTime(expiryTime)
          .SetExpiryTime(expiryTime)
          .SetUsersToChallenge(new List<string>(){opponentId})
          .Send((response) =>
          {
              if (!response.HasErrors)
              {
                  MultiplayerGameManager.RemoveFinishedChallenge(GameManager.CurrentGamesparksChallenge);
                  // The loading overlay is left up here and removed by GetUpdatedChallengeObject
                  // when the fetch of the new challenge finishes.
                  GetUpdatedChallengeObject(response.ChallengeInstanceId);
              }
              else
              {
                  if (_loadingScreenGameObject != null) { Destroy(_loadingScreenGameObject); }
                  DoActionButton.interactable = true;

                  if (PopupManager.Instance != null)
                  {
                      PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                  }
              }
          }, (error) =>
          {
              if (_loadingScreenGameObject != null) { Destroy(_loadingScreenGameObject); }
              DoActionButton.interactable = true;

              if (PopupManager.Instance != null)
              {
                  PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
              }
          });
    }

    /// <summary>
    /// Fetches the full challenge by the id returned at creation. On success it bumps the
    /// active-challenge count, registers a wrapped copy and opens the multiplayer menu. Either way
    /// the overlay is removed.
    /// </summary>
    private void GetUpdatedChallengeObject(string challengeId)
    {
        new GetChallengeRequest()
            .SetChallengeInstanceId(challengeId)
            .Send((response) =>
            {
                if (_loadingScreenGameObject != null) { Destroy(_loadingScreenGameObject); }

                if (!response.HasErrors)
                {
                    MultiplayerGameManager.NumberOfActiveChallenges++;
                    MultiplayerGameManager.AddNewActiveChallenge(new ChallengeObject(response.Challenge));
                    SceneManagement.LoadMultiplayerMenu();
                }
                else
                {
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                    }
                }
            }, (error) =>
            {
                if (_loadingScreenGameObject != null) { Destroy(_loadingScreenGameObject); }

                if (PopupManager.Instance != null)
                {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
            });
    }

    /// <summary>
    /// Disables the leave button and asks for confirmation in a modal. Confirming posts a
    /// LeaveChallenge event with the player and challenge ids, using its own loading overlay under
    /// the UI container rather than _loadingScreenGameObject. Success drops the challenge from the
    /// active list and opens the menu. Failure or cancel enables the button again, and cancel also
    /// removes the modal's listeners and destroys it.
    /// </summary>
    private void LeaveChallenge()
    {
        LeaveChallengeButton.interactable = false;

        var tempModalPopup = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject))) as GameObject;

        // The modal is set up only when the loaded prefab instantiates as a GameObject.
        if (tempModalPopup != null)
        {
            tempModalPopup.transform.SetParent(GameObject.FindGameObjectWithTag("UIContainer").transform, false);
            tempModalPopup.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Cancel_challenge_title,
                ScriptLocalization.Cancel_challenge_text, () =>
                {
                    var loadingGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject))) as GameObject;
                    loadingGameObject.transform.SetParent(GameObject.FindGameObjectWithTag("UIContainer").transform, false);

                    new LogEventRequest()
                      .SetEventKey("LeaveChallenge")
                      .SetEventAttribute("player", GSAuthentication.AccountId)
                      .SetEventAttribute("challenge", GameManager.CurrentGamesparksChallenge.GetChallengeId())
                      .Send((response) =>
                      {
                          if (loadingGameObject != null) { Destroy(loadingGameObject); }

                          if (!response.HasErrors)
                          {
                              MultiplayerGameManager.RemoveActiveChallenge(GameManager.CurrentGamesparksChallenge);
                              SceneManagement.LoadMultiplayerMenu();
                          }
                          else
                          {
                              if (PopupManager.Instance != null)
                              {
                                  PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                              }
                              LeaveChallengeButton.interactable = true;
                          }
                      }, (error) =>
                      {
                          if (loadingGameObject != null) { Destroy(loadingGameObject); }

                          if (PopupManager.Instance != null)
                          {
                              PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                          }
                          LeaveChallengeButton.interactable = true;
                      });
                }, () =>
                {
                    LeaveChallengeButton.interactable = true;
                    tempModalPopup.GetComponent<ModalScreenHandler>().RemoveListeners();
                    Destroy(tempModalPopup);
                });
        }
    }

    /// <summary>
    /// Maps the four flag question types to localized names. Any other type yields an empty string,
    /// which would leave that round's title blank.
    /// </summary>
    private string GetQuizName(GameManager.QuestionType quizQuestionType)
    {
        switch (quizQuestionType)
        {
            case GameManager.QuestionType.CountryFlag:
                return ScriptLocalization.Flag_Country;
            case GameManager.QuestionType.HistoricFlag:
                return ScriptLocalization.Flag_Historic;
            case GameManager.QuestionType.ProvincialFlag:
                return ScriptLocalization.Flag_Provincial;
            case GameManager.QuestionType.MilitaryFlag:
                return ScriptLocalization.Flag_Military;
            default:
                return string.Empty;
        }
    }
}
