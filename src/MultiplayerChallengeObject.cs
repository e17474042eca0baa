using System.Collections.Generic;
using DG.Tweening;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerChallengeObject : MonoBehaviour
{
    private FinishedChallengeObject _finishedGame;
    private ChallengeObject _attachedChallenge;
    private PendingGameObject _pendingObject;
    private MultiplayerMatch _matchData;
    private GameObject _loadingScreenGameObject;


    [Header("General")] public Button ContextSensitiveButton;
    
    //MATCHING____________________________________________________________________________
    [Space]
    [Header("Matching")] 
    public GameObject MatchingGameObject;
    //ACTIVE ROUND____________________________________________________________________________
    [Space]
    [Header("Active Round")] 
    public GameObject ActiveRoundGameObject;

    [Space] [Header("Active Round")] public GameObject YourTurnGameObject;
    
    [Space] [Header("Active Round")] public GameObject WaitinGameObject;

    public TextMeshProUGUI OpponentNameTmp;
    public TextMeshProUGUI RoundTmp;
    public TextMeshProUGUI MyScoreTmp;
    public TextMeshProUGUI OpponentScoreTmp;

    //FINISHED ROUND____________________________________________________________________________
    [Space]
    [Header("Finished Round")]
    public GameObject FinishedRoundGameObject;

    [Space][Header("Finished Round")] public GameObject WonGameObject;

    [Space][Header("Finished Round")] public GameObject LostGameObject;

    [Space][Header("Finished Round")] public GameObject DrawnGameObject;
    
    public TextMeshProUGUI FinOpponentNameTmp;
    public TextMeshProUGUI FinMyScoreTmp;
    public TextMeshProUGUI FinOpponentScoreTmp;

    public Button RematchButton;

    //CHALLENGE REQUEST____________________________________________________________________________
    [Space]
    [Header("Open Challenge")]
    public GameObject OpenChallengeGameObject;

    public TextMeshProUGUI ChallengeNameTmp;
    public Button AcceptButton;
    public Button DeclineButton;
    
    //TWEEN
    private Tweener _tweener;

    public void SetUpMatchObject(ChallengeObject challenge)
    {
        _attachedChallenge = challenge;

        if (_attachedChallenge.GetState().Equals("ISSUED"))
        {
            MatchingGameObject.SetActive(true);
            ContextSensitiveButton.onClick.AddListener(PunchAndCancelOpenChallenge);
        }

        if (_attachedChallenge.GetState().Equals("RUNNING"))
        {
            if (_attachedChallenge.GetChallengerId().Equals(GSAuthentication.AccountId))
            {
                OpponentNameTmp.text = _attachedChallenge.GetChallengedName();
            }
            else
            {
                OpponentNameTmp.text = _attachedChallenge.GetChallengerName();
            }

            string matchData = _attachedChallenge.GetGameData();
            if (matchData != null)
            {
                _matchData = MultiplayerQuizSerializer.JsonToMultiplayerMatch(matchData);
                RoundTmp.text = ScriptLocalization.Round + " " + _matchData.CurrentRound;
                MyScoreTmp.text = _matchData.GetLocalScore().ToString();
                OpponentScoreTmp.text = _matchData.GetOpponentScore().ToString();
            }
            else
            {
                _matchData = null;
                MyScoreTmp.text = "0";
                OpponentScoreTmp.text = "0";
                RoundTmp.text = ScriptLocalization.Round + " 1";
            }

            MapActiveChallengeButton();
        }
    }
    
    private void PunchAndCancelOpenChallenge()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ContextSensitiveButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f,7,0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete
                                       = CancelOpenChallenge;
    }
    
    private void CancelOpenChallenge()
    {
        //Spawn confirmation modal
        GameObject modal =
            (GameObject) Instantiate(
                                     Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform);
        if (modal != null)
        {
            modal.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Cancel_challenge_title,
                                                                      ScriptLocalization.Cancel_challenge_text,
                                                                      () =>
                                                                      {
                                                                          GameObject loadingScreen =
                                                                              (GameObject) Instantiate(
                                                                                  Resources.Load(
                                                                                      "Prefabs/LoadingPrefab",
                                                                                      typeof(GameObject)),
                                                                                  GameObject.FindGameObjectWithTag(
                                                                                      "UIContainer").transform);

                                                                          new WithdrawChallengeRequest()
                                                                              .SetChallengeInstanceId(_attachedChallenge
                                                                                                          .GetChallengeId())
                                                                              .SetMaxResponseTimeInMillis(6000).Send(
                                                                                  (success) =>
                                                                                  {
                                                                                      if (loadingScreen != null)
                                                                                      {
                                                                                          Destroy(loadingScreen);
                                                                                      }

                                                                                      MultiplayerGameManager
                                                                                          .RemoveActiveChallenge(
                                                                                              _attachedChallenge);
                                                                                      modal.GetComponent<ModalScreenHandler>()
                                                                                           .RemoveListeners();
                                                                                      Destroy(modal);
                                                                                  },
                                                                                  (error) =>
                                                                                  {
                                                                                      if (loadingScreen != null)
                                                                                      {
                                                                                          Destroy(loadingScreen);
                                                                                      }
                                                                                      modal.GetComponent<ModalScreenHandler>()
                                                                                           .RemoveListeners();
                                                                                      Destroy(modal);
                                                                                      if (PopupManager.Instance != null)
                                                                                      {
                                                                                          PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                                                                                      }
                                                                                  });
                                                                      },
                                                                      () =>
                                                                      {
                                                                          modal.GetComponent<ModalScreenHandler>()
                                                                               .RemoveListeners();
                                                                          Destroy(modal);
                                                                      },false,null, string.Empty,string.Empty);
        }
    }

    public void SetUpFinishedObject(FinishedChallengeObject finishedGame)
    {
        _finishedGame = finishedGame;

        if (GSAuthentication.AccountId.Equals(_finishedGame.ChallengerId))
        {
            FinOpponentNameTmp.text = _finishedGame.ChallengedName;
        }
        else
        {
            FinOpponentNameTmp.text = _finishedGame.ChallengerName;
        }

        string winner = _finishedGame.WinnerId;

        if (winner.Equals("GAME_DRAWN"))
        {
            DrawnGameObject.SetActive(true);
            WonGameObject.SetActive(false);
            LostGameObject.SetActive(false);
        }
        else
        {
            if (winner.Equals(GSAuthentication.AccountId))
            {
                WonGameObject.SetActive(true);
                LostGameObject.SetActive(false);
                DrawnGameObject.SetActive(false);
            }
            else
            {
                WonGameObject.SetActive(false);
                DrawnGameObject.SetActive(false);
                LostGameObject.SetActive(true);
            }
        }

        string matchData = _finishedGame.MatchDataJson;
        if (matchData != null)
        {
            _matchData = MultiplayerQuizSerializer.JsonToMultiplayerMatch(matchData);
            FinMyScoreTmp.text = _matchData.GetLocalScore().ToString();
            FinOpponentScoreTmp.text = _matchData.GetOpponentScore().ToString();
        }
        else
        {
            ContextSensitiveButton.interactable = false;
        }

        MapFinishedChallengeButton();
    }

    public void SetUpChallengeRequest(PendingGameObject challenge)
    {
        _pendingObject = challenge;
        ChallengeNameTmp.text = _pendingObject.ChallengerName;
        OpenChallengeGameObject.SetActive(true);
        ContextSensitiveButton.interactable = false;
        
        AcceptButton.onClick.AddListener(PunchAndAcceptChallenge);
        DeclineButton.onClick.AddListener(PunchAndDeclineChallenge);
    }

    private void MapFinishedChallengeButton()
    {
        ContextSensitiveButton.onClick.AddListener(PunchAndWatchGameOverview);
        RematchButton.onClick.AddListener(PunchAndPrepareRematchRequest);
        FinishedRoundGameObject.SetActive(true);
    }

    private void MapActiveChallengeButton()
    {
        if (GSAuthentication.AccountId.Equals(_attachedChallenge.GetNextPlayer()))
        {
            YourTurnGameObject.SetActive(true);
            ContextSensitiveButton.onClick.AddListener(PunchAndPlayGame);
            ActiveRoundGameObject.SetActive(true);
        }
        else
        {
            WaitinGameObject.SetActive(true);
            ContextSensitiveButton.onClick.AddListener(PunchAndWatchGameOverviewMidgame);
            ContextSensitiveButton.interactable = true;
            ActiveRoundGameObject.SetActive(true);
        }
    }

    private void PunchAndPlayGame()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ContextSensitiveButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f,7,0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete
                                       = PlayGame;
    }
    
    private void PlayGame()
    {
        if(GS.Authenticated){
            GameManager.CurrentGamesparksChallenge = _attachedChallenge;
            GameManager.CurrentMultiplayerMatch = _matchData;
            SceneManagement.LoadMultiplayerMatchOverview();
        }
        else
        {
            GameObject modal =
                (GameObject) Instantiate(
                                         Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform);
            modal.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Connection_error_title,
                                                                ScriptLocalization.Connection_error_text,
                                                                null,
                                                                null,
                                                                true,
                                                                () =>
                                                                {
                                                                    modal.GetComponent<ModalScreenHandler>()
                                                                        .RemoveListeners();
                                                                    Destroy(modal);
                                                                    SceneManagement.LoadMainMenu();
                                                                }, string.Empty, string.Empty);
        }
        
    }

    private void PunchAndWatchGameOverviewMidgame()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ContextSensitiveButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f,7,0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete
                                       = WatchGameOverviewMidgame;
    }
    
    private void WatchGameOverviewMidgame()
    {
        if (!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }

        ContextSensitiveButton.interactable = false;
        GameObject loadingScreen =
            (GameObject) Instantiate(
                                     Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform);

        new GetChallengeRequest()
            .SetChallengeInstanceId(_attachedChallenge.GetChallengeId())
            .Send((GetChallengeResponse response) =>
                  {
                      if (!response.HasErrors)
                      {
                          if (loadingScreen != null)
                          {
                              Destroy(loadingScreen);
                          }
                          GameManager.CurrentGamesparksChallenge = new ChallengeObject(response.Challenge);
                          GameManager.CurrentMultiplayerMatch = _matchData;
                          SceneManagement.LoadMultiplayerMatchOverview();
                      }
                      else
                      {
                          if (loadingScreen != null)
                          {
                              Destroy(loadingScreen);
                          }

                          ContextSensitiveButton.interactable = true;
                          string errorCode = response.Errors.GetString("challengeInstanceId");

                          if (errorCode != null)
                          {
                              PopupManager popupManager = PopupManager.Instance;
                              if (popupManager != null)
                              {
                                  popupManager.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                              }
                          }
                          else
                          {
                              //POPUP
                              PopupManager popupManager = PopupManager.Instance;
                              if (popupManager != null)
                              {
                                  popupManager.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                              }
                          }
                      }
                  },
                  (GetChallengeResponse error) =>
                  {
                      if (loadingScreen != null)
                      {
                          Destroy(loadingScreen);
                      }

                      ContextSensitiveButton.interactable = true;
                      string errorCode = error.Errors.GetString("challengeInstanceId");

                      if (errorCode != null)
                      {
                          PopupManager popupManager = PopupManager.Instance;
                          if (popupManager != null)
                          {
                              popupManager.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                          }
                      }
                      else
                      {
                          //POPUP
                          PopupManager popupManager = PopupManager.Instance;
                          if (popupManager != null)
                          {
                              popupManager.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                          }
                      }
                  });
    }

    private void PunchAndWatchGameOverview()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ContextSensitiveButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f,7,0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete
                                       = WatchGameOverview;
    }
    
    private void WatchGameOverview()
    {
        if (!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }

        ContextSensitiveButton.interactable = false;
        GameObject loadingScreen =
            (GameObject) Instantiate(
                                     Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform);

        new GetChallengeRequest()
            .SetChallengeInstanceId(_finishedGame.ChallengeId)
            .Send((GetChallengeResponse response) =>
                  {
                      if (!response.HasErrors)
                      {
                          if (loadingScreen != null)
                          {
                              Destroy(loadingScreen);
                          }
                          GameManager.CurrentGamesparksChallenge = new ChallengeObject(response.Challenge);
                          GameManager.CurrentMultiplayerMatch = _matchData;
                          SceneManagement.LoadMultiplayerMatchOverview();
                      }
                      else
                      {
                          if (loadingScreen != null)
                          {
                              Destroy(loadingScreen);
                          }

                          ContextSensitiveButton.interactable = true;
                          string errorCode = response.Errors.GetString("challengeInstanceId");
                          
                          switch (errorCode)
                          {
                              case "INVALID":
                                  PopupManager popupManager = PopupManager.Instance;
                                  if (popupManager != null)
                                  {
                                      popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                                  }
                                  MultiplayerGameManager.RemoveFinishedChallengeById(_finishedGame.ChallengeId);
                                  break;
                              default:
                                  //Show connection error
                                  //POPUP
                                  PopupManager popupManager2 = PopupManager.Instance;
                                  if (popupManager2 != null)
                                  {
                                      popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                                  }
                                  break;
                          }
                      }
                  },
                  (GetChallengeResponse error) =>
                  {
                      if (loadingScreen != null)
                      {
                          Destroy(loadingScreen);
                      }

                      ContextSensitiveButton.interactable = true;
                      string errorCode = error.Errors.GetString("challengeInstanceId");
                          
                      switch (errorCode)
                      {
                          case "INVALID":
                              PopupManager popupManager = PopupManager.Instance;
                              if (popupManager != null)
                              {
                                  popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                              }
                              MultiplayerGameManager.RemoveFinishedChallengeById(_finishedGame.ChallengeId);
                              break;
                          default:
                              //Show connection error
                              //POPUP
                              PopupManager popupManager2 = PopupManager.Instance;
                              if (popupManager2 != null)
                              {
                                  popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                              }
                              break;
                      }
                      
                  });
    }
    
    private void PunchAndPrepareRematchRequest()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        RematchButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f,7,0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete
                                       = PrepareRematchRequest;
    }

    private void PrepareRematchRequest()
    {
        //Check maximum game count
        if (MultiplayerGameManager.NumberOfActiveChallenges >= 9)
        {
            GameObject error =
                (GameObject) Instantiate(
                                         Resources.Load("Prefabs/ErrorPrefab", typeof(GameObject)),
                                         GameObject.FindGameObjectWithTag("UIContainer").transform);
            if (error != null)
            {
                error.GetComponent<ErrorScreenHandler>().SetupErrorScreen(ScriptLocalization.Maximum_matches_title,
                                                                          ScriptLocalization.Maximum_matches_text);
            }

            return;
        }
        
        if (!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }

        RematchButton.interactable = false;
        _loadingScreenGameObject =
            (GameObject) Instantiate(
                                     Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform);

        new GetChallengeRequest()
            .SetChallengeInstanceId(_finishedGame.ChallengeId)
            .Send((GetChallengeResponse response) =>
                  {
                      if (!response.HasErrors)
                      {
                          GameManager.CurrentGamesparksChallenge = new ChallengeObject(response.Challenge);
                          GameManager.CurrentMultiplayerMatch = _matchData;
                          RequestRematch();
                      }
                      else
                      {
                          if (_loadingScreenGameObject != null)
                          {
                              Destroy(_loadingScreenGameObject);
                          }

                          RematchButton.interactable = true;
                          string errorCode = response.Errors.GetString("challengeInstanceId");
                          
                          switch (errorCode)
                          {
                              case "INVALID":
                                  PopupManager popupManager = PopupManager.Instance;
                                  if (popupManager != null)
                                  {
                                      popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                                  }
                                  MultiplayerGameManager.RemoveFinishedChallengeById(_finishedGame.ChallengeId);
                                  break;
                              default:
                                  //Show connection error
                                  //POPUP
                                  PopupManager popupManager2 = PopupManager.Instance;
                                  if (popupManager2 != null)
                                  {
                                      popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                                  }
                                  break;
                          }

                      }
                  },
                  (GetChallengeResponse error) =>
                  {
                      if (_loadingScreenGameObject != null)
                      {
                          Destroy(_loadingScreenGameObject);
                      }

                      RematchButton.interactable = true;
                      string errorCode = error.Errors.GetString("challengeInstanceId");
                          
                      switch (errorCode)
                      {
                          case "INVALID":
                              PopupManager popupManager = PopupManager.Instance;
                              if (popupManager != null)
                              {
                                  popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                              }
                              MultiplayerGameManager.RemoveFinishedChallengeById(_finishedGame.ChallengeId);
                              break;
                          default:
                              //Show connection error
                              //POPUP
                              PopupManager popupManager2 = PopupManager.Instance;
                              if (popupManager2 != null)
                              {
                                  popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                              }
                              break;
                      }
                      
                  });
    }

    private void RequestRematch()
    {
        //Get opponent Id
        string opponentId;
        if (GameManager.CurrentGamesparksChallenge.GetChallengerId().Equals(GSAuthentication.AccountId))
        {
            opponentId = GameManager.CurrentGamesparksChallenge.GetChallengedId();
        }
        else
        {
            opponentId = GameManager.CurrentGamesparksChallenge.GetChallengerId();
        }

        //Check if the opponent has already challenged for a new one
        foreach (PendingGameObject pendingChallenge in GameManager.CurrentGameState.PendingChallengeObjects)
        {
            if (pendingChallenge.ChallengerId.Equals(opponentId))
            {
                AcceptPendingRematch(pendingChallenge);
                return;
            }
        }

        //Check if the user has already challenged the opponent
        foreach (ChallengeObject activeChallenge in MultiplayerGameManager.ActiveChallengeObjects)
        {
            if (activeChallenge.GetChallengedId().Equals(opponentId) ||
                activeChallenge.GetChallengerId().Equals(opponentId))
            {
                PopupManager popupManager = PopupManager.Instance;
                if (popupManager != null)
                {
                    popupManager.DisplayModal(PopupManager.ModalType.ChallengeRunning);
                }
                RematchButton.interactable = true;
                
                if (_loadingScreenGameObject != null)
                {
                    Destroy(_loadingScreenGameObject);
                }
                return;
            }
        }

        //Create new match with user
        CreateNewChallenge(opponentId);
    }

    private void AcceptPendingRematch(PendingGameObject pendingChallenge)
    {
        new AcceptChallengeRequest()
            .SetChallengeInstanceId(pendingChallenge.ChallengeId)
            .Send((response) =>
                  {
                      if (!response.HasErrors)
                      {
                          if (_loadingScreenGameObject != null)
                          {
                              Destroy(_loadingScreenGameObject);
                          }
                          
                          MultiplayerGameManager.RemoveFinishedChallenge(GameManager.CurrentGamesparksChallenge);
                          MultiplayerGameManager.RemovePendingChallenge(pendingChallenge);

                          transform.parent.GetComponent<FinishedChallengesContainerUpdater>()
                                   .UiHandler.CloseFinishedWindow();
                          Destroy(this.gameObject);
                      }
                      else
                      {
                          if (_loadingScreenGameObject != null)
                          {
                              Destroy(_loadingScreenGameObject);
                          }

                          RematchButton.interactable = true;
                          string errorCode = response.Errors.GetString("challengeInstanceId");
                          
                          switch (errorCode)
                          {
                              case "INVALID":
                                  //Show error message.
                                  PopupManager popupManager = PopupManager.Instance;
                                  if (popupManager != null)
                                  {
                                      popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                                  }
                                  //Remove challenge from list
                                  MultiplayerGameManager.RemovePendingChallenge(pendingChallenge);
                                  break;
                              default:
                                  //Show connection error
                                  //POPUP
                                  PopupManager popupManager2 = PopupManager.Instance;
                                  if (popupManager2 != null)
                                  {
                                      popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                                  }
                                  break;
                          }
                      }
                  },
                  (error) =>
                  {
                      if (_loadingScreenGameObject != null)
                      {
                          Destroy(_loadingScreenGameObject);
                      }

                      RematchButton.interactable = true;
                      string errorCode = error.Errors.GetString("challengeInstanceId");
                          
                      switch (errorCode)
                      {
                          case "INVALID":
                              //Show error message.
                              PopupManager popupManager = PopupManager.Instance;
                              if (popupManager != null)
                              {
                                  popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                              }
                              //Remove challenge from list
                              MultiplayerGameManager.RemovePendingChallenge(pendingChallenge);
                              break;
                          default:
                              //Show connection error
                              //POPUP
                              PopupManager popupManager2 = PopupManager.Instance;
                              if (popupManager2 != null)
                              {
                                  popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                              }
                              break;
                      }

                  });
    }

    //Basic functions to interact with the server
    private void CreateNewChallenge(string opponentId)
    {
        System.DateTime expiryDate = System.DateTime.UtcNow.AddDays(7);
        new CreateChallengeRequest()
            .SetAccessType("PRIVATE")
            .SetAutoStartJoinedChallengeOnMaxPlayers(true)
            .SetChallengeShortCode("duel")
            .SetMaxPlayers(2)
            .SetMinPlayers(2)
            .SetEndTime(expiryDate)
            .SetExpiryTime(expiryDate)
            .SetUsersToChallenge(new List<string>()
            {
                opponentId
            })
            .Send((CreateChallengeResponse response) =>
                  {
                      if (!response.HasErrors)
                      {
                          GetUpdatedChallengeObject(response.ChallengeInstanceId);
                      }
                      else
                      {
                          if (_loadingScreenGameObject != null)
                          {
                              Destroy(_loadingScreenGameObject);
                          }
                          RematchButton.interactable = true;
                          
                          PopupManager popupManager = PopupManager.Instance;
                          if (popupManager != null)
                          {
                              popupManager.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                          }
                      }
                  },
                  (error) =>
                  {
                      if (_loadingScreenGameObject != null)
                      {
                          Destroy(_loadingScreenGameObject);
                      }
                      RematchButton.interactable = true;
                      PopupManager popupManager = PopupManager.Instance;
                      if (popupManager != null)
                      {
                          popupManager.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                      }
                  });
    }
    
    private void GetUpdatedChallengeObject(string challengeId)
    {
        new GetChallengeRequest()
            .SetChallengeInstanceId(challengeId)
            .Send((GetChallengeResponse response) =>
                  {
                      if (!response.HasErrors)
                      {
                          if (_loadingScreenGameObject != null)
                          {
                              Destroy(_loadingScreenGameObject);
                          }

                          transform.parent.GetComponent<FinishedChallengesContainerUpdater>()
                                   .UiHandler.CloseFinishedWindow();
                          MultiplayerGameManager.RemoveFinishedChallenge(GameManager.CurrentGamesparksChallenge);
                          MultiplayerGameManager.NumberOfActiveChallenges++;
                          MultiplayerGameManager.AddNewActiveChallenge(new ChallengeObject(response.Challenge));
                      }
                      else
                      {
                          if (_loadingScreenGameObject != null)
                          {
                              Destroy(_loadingScreenGameObject);
                          }
                          
                          string errorCode = response.Errors.GetString("challengeInstanceId");
                          
                          switch (errorCode)
                          {
                              case "INVALID":
                                  //Show error message.
                                  PopupManager popupManager = PopupManager.Instance;
                                  if (popupManager != null)
                                  {
                                      popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                                  }
                                  break;
                              default:
                                  //Show connection error
                                  //POPUP
                                  PopupManager popupManager2 = PopupManager.Instance;
                                  if (popupManager2 != null)
                                  {
                                      popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                                  }
                                  break;
                          }
                      }
                  },
                  (error) =>
                  {
                      if (_loadingScreenGameObject != null)
                      {
                          Destroy(_loadingScreenGameObject);
                      }
                      
                      string errorCode = error.Errors.GetString("challengeInstanceId");
                          
                      switch (errorCode)
                      {
                          case "INVALID":
                              //Show error message.
                              PopupManager popupManager = PopupManager.Instance;
                              if (popupManager != null)
                              {
                                  popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                              }
                              break;
                          default:
                              //Show connection error
                              //POPUP
                              PopupManager popupManager2 = PopupManager.Instance;
                              if (popupManager2 != null)
                              {
                                  popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                              }
                              break;
                      }

                  });
    }

    private void PunchAndDeclineChallenge()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        DeclineButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f,7,0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete
                                       = DeclineChallenge;
    }
    
    private void DeclineChallenge()
    {
        if (!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }

        DeactivateButtons();
        GameObject loadingScreen =
            (GameObject) Instantiate(
                                     Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform);

        new DeclineChallengeRequest()
            .SetChallengeInstanceId(_pendingObject.ChallengeId)
            .Send((DeclineChallengeResponse response) =>
                  {
                      if (loadingScreen != null)
                      {
                          Destroy(loadingScreen);
                      }
                      
                      MultiplayerGameManager.RemovePendingChallenge(_pendingObject);
                      Destroy(this.gameObject);

                  },
                  (DeclineChallengeResponse error) =>
                  {
                      if (loadingScreen != null)
                      {
                          Destroy(loadingScreen);
                      }
                      MultiplayerGameManager.RemovePendingChallenge(_pendingObject);
                      Destroy(this.gameObject);
                  });
    }

    private void PunchAndAcceptChallenge()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        AcceptButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f,7,0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete
                                       = AcceptChallenge;
    }
    
    private void AcceptChallenge()
    {
        //Check maximum game count
        if (MultiplayerGameManager.NumberOfActiveChallenges >= 9)
        {
            GameObject error =
                (GameObject) Instantiate(
                                         Resources.Load("Prefabs/ErrorPrefab", typeof(GameObject)),
                                         GameObject.FindGameObjectWithTag("UIContainer").transform);
            if (error != null)
            {
                error.GetComponent<ErrorScreenHandler>().SetupErrorScreen(ScriptLocalization.Maximum_matches_title,
                                                                          ScriptLocalization.Maximum_matches_text);
            }

            return;
        }

        if (!GS.Authenticated && PopupManager.Instance != null)
        {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            return;
        }

        DeactivateButtons();
        GameObject loadingScreen =
            (GameObject) Instantiate(
                                     Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform);

        new AcceptChallengeRequest()
            .SetChallengeInstanceId(_pendingObject.ChallengeId)
            .Send((response) =>
                  {
                      if (loadingScreen != null)
                      {
                          Destroy(loadingScreen);
                      }

                      if (!response.HasErrors)
                      {
                          MultiplayerGameManager.RemovePendingChallenge(_pendingObject);
                          Destroy(this.gameObject);
                      }
                      else
                      {
                          AcceptButton.interactable = true;
                          DeclineButton.interactable = true;
                          string errorCode = response.Errors.GetString("challengeInstanceId");
                          
                          switch (errorCode)
                          {
                              case "INVALID":
                                  //Show error message.
                                  PopupManager popupManager = PopupManager.Instance;
                                  if (popupManager != null)
                                  {
                                      popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                                  }
                                  //Remove challenge from list
                                  MultiplayerGameManager.RemovePendingChallenge(_pendingObject);
                                  Destroy(this.gameObject);
                                  break;
                              default:
                                  //Show connection error
                                  //POPUP
                                  PopupManager popupManager2 = PopupManager.Instance;
                                  if (popupManager2 != null)
                                  {
                                      popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                                  }
                                  break;
                          }
                      }
                  },
                  (error) =>
                  {
                      if (loadingScreen != null)
                      {
                          Destroy(loadingScreen);
                      }

                      AcceptButton.interactable = true;
                      DeclineButton.interactable = true;
                      string errorCode = error.Errors.GetString("challengeInstanceId");
                          
                      switch (errorCode)
                      {
                          case "INVALID":
                              //Show error message.
                              PopupManager popupManager = PopupManager.Instance;
                              if (popupManager != null)
                              {
                                  popupManager.DisplayModal(PopupManager.ModalType.InvalidChallenge);
                              }
                              //Remove challenge from list
                              MultiplayerGameManager.RemovePendingChallenge(_pendingObject);
                              Destroy(this.gameObject);
                              break;
                          default:
                              //Show connection error
                              //POPUP
                              PopupManager popupManager2 = PopupManager.Instance;
                              if (popupManager2 != null)
                              {
                                  popupManager2.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                              }
                              break;
                      }

                  });
    }

    private void DeactivateButtons()
    {
        AcceptButton.interactable = false;
        DeclineButton.interactable = false;
    }

}
