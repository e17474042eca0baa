/*
 * Builds the duel list under this transform and drives the main play button. Active duels are
 * split into those where the local account plays next and those waiting on the opponent, and cards
 * are made for pending requests, then my-turn duels, then the rest. The first my-turn duel becomes
 * the button target, which reads Play duel and opens that match. With no such duel it reads Find
 * duel and runs matchmaking through GameSparks: find a public challenge, join one from a new
 * opponent, or create a duel and fetch it into the active list.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UniversalChallengesContainerUpdater : MonoBehaviour
{

    public Button PlayGameButton;

    /// <summary>
    /// Set before a rebuild and cleared at the end of FillWithChallenges, so Update does not start
    /// a second rebuild.
    /// </summary>
    private bool _updatingView = false;
    private bool _haveGameWithMyTurn = false;
    /// <summary>
    /// The first duel of the my-turn list, which SetButtonText, the tap handler and PlayGame all
    /// read.
    /// </summary>
    private ChallengeObject _myTurnChallengeObject;
    private GameObject _loadingScreenGameObject;

    /// <summary>
    /// A cached split of the active duels, rebuilt only when FillWithChallenges gets true and
    /// reused for pending-only redraws.
    /// </summary>
    private List<ChallengeObject> _myTurnChallengeObjects = new List<ChallengeObject>();
    private List<ChallengeObject> _opponentTurnChallengeObjects = new List<ChallengeObject>();

    void Start() {

        FillWithChallenges(true);
        SetButtonText();
        PlayGameButton.onClick.AddListener(PunchAndHandleRandomGame);
    }

    private void Update() {

        if(MultiplayerGameManager.ActiveChallengesChanged || MultiplayerGameManager.PendingChallengesChanged) {

            if(!_updatingView) {

                // An active change takes priority and clears both flags, because a full rebuild
                // also redraws the pending requests. A pending-only change redraws with the cached
                // split and leaves the button text unchanged.
                if(MultiplayerGameManager.ActiveChallengesChanged) {
                    MultiplayerGameManager.ActiveChallengesChanged = false;
                    MultiplayerGameManager.PendingChallengesChanged = false;
                    _updatingView = true;
                    ClearAllChallenges();
                    FillWithChallenges(true);
                    SetButtonText();
                } else {
                    MultiplayerGameManager.PendingChallengesChanged = false;
                    _updatingView = true;
                    ClearAllChallenges();
                    FillWithChallenges(false);
                }
            }
        }
    }

    /// <summary>
    /// The text is chosen by whether the last fill found a my-turn duel.
    /// </summary>
    private void SetButtonText() {
        if(_haveGameWithMyTurn) {
            PlayGameButton.GetComponentInChildren<TextMeshProUGUI>().text = ScriptLocalization.Play_Duel;
        } else {
            PlayGameButton.GetComponentInChildren<TextMeshProUGUI>().text = ScriptLocalization.Find_Duel;
        }
    }

    private void PunchAndHandleRandomGame() {
        QuizAudioPlayer.Instance.PlayMenuButtonSound();
        // Disabled before the 0.4 second punch so that repeated taps cannot start two games or two
        // searches; the branch is chosen from the state at tap time.
        PlayGameButton.interactable = false;

        if(_haveGameWithMyTurn) {
            PlayGameButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InOutSine).SetLoops(0).onComplete = PlayGame;
        } else {
            PlayGameButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InOutSine).SetLoops(0).onComplete = StartMatchmaking;
        }

    }

    private void ClearAllChallenges() {

        //Clear old events
        if(transform.childCount > 0) {
            List<GameObject> goList = new List<GameObject>();
            foreach(Transform child in transform) {
                goList.Add(child.gameObject);
            }
            goList.ForEach(child => {
                if(child != null) {
                    Destroy(child);
                }
            });
        }
    }

    private void FillWithChallenges(bool clearActiveCache) {

        if(clearActiveCache) {

            _haveGameWithMyTurn = false;
            _myTurnChallengeObject = null;

            _myTurnChallengeObjects.Clear();
            _opponentTurnChallengeObjects.Clear();

            //Load new events
            foreach(var activeChallengeObject in MultiplayerGameManager.ActiveChallengeObjects) {
                // A duel goes to the my-turn list when its next player equals the logged-in
                // account id; any other duel goes to the opponent list.
                if(GSAuthentication.AccountId.Equals(activeChallengeObject.GetNextPlayer())) {
                    _myTurnChallengeObjects.Add(activeChallengeObject);
                } else {
                    _opponentTurnChallengeObjects.Add(activeChallengeObject);
                }
            }
        }

        // Cards are added in this order, pending requests, then my-turn duels, then opponent-turn
        // duels, which sets their sibling order under this transform.
        foreach(var matchObject in MultiplayerGameManager.PendingChallengeObjects) {
            var matchInstance = Instantiate(MultiplayerGameManager.Instance.BigMultiplayerChallengeGameObject, transform);
            matchInstance.GetComponent<MultiplayerChallengeObject>().SetUpChallengeRequest(matchObject);
        }

        foreach(var matchObject in _myTurnChallengeObjects) {
            // Only the first my-turn duel becomes the target. On a pending-only redraw the flag
            // can still be true from the last full rebuild, so the earlier target is kept.
            if(!_haveGameWithMyTurn) {
                _myTurnChallengeObject = matchObject;
                _haveGameWithMyTurn = true;
            }
            var matchInstance = Instantiate(MultiplayerGameManager.Instance.BigMultiplayerChallengeGameObject, transform);
            matchInstance.GetComponent<MultiplayerChallengeObject>().SetUpMatchObject(matchObject);
        }

        foreach(var matchObject in _opponentTurnChallengeObjects) {
            var matchInstance = Instantiate(MultiplayerGameManager.Instance.BigMultiplayerChallengeGameObject, transform);
            matchInstance.GetComponent<MultiplayerChallengeObject>().SetUpMatchObject(matchObject);
        }

        // Cleared only after all cards exist, so Update may begin the next rebuild.
        _updatingView = false;
    }

    private void StartMatchmaking() {

        // The not-connected modal is shown only when a PopupManager exists; without one, the
        // method goes on to the other checks.
        if(!GS.Authenticated && PopupManager.Instance != null) {
            PopupManager.Instance.DisplayModal(PopupManager.ModalType.NotConnected);
            PlayGameButton.interactable = true;
            return;
        }

        // At 9 or more counted active duels the search stops with an error screen. The count rises
        // as soon as a create request is sent, so 8 active duels plus one new one reach 9 and
        // block the next search.
        if(MultiplayerGameManager.NumberOfActiveChallenges >= 9) {
            var errorScreen = Instantiate(Resources.Load("Prefabs/ErrorPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
            if(errorScreen != null) {
                errorScreen.GetComponent<ErrorScreenHandler>().SetupErrorScreen(ScriptLocalization.Maximum_matches_title, ScriptLocalization.Maximum_matches_text);
            }
            PlayGameButton.interactable = true;
            return;
        }

        AnalyticsHelper.UserSearchesMultiplayerGame();


        // Counts the active duels still in the ISSUED state; at 3 or more the search is refused.
        var numberOfIssuedMatches = 0;
        foreach(var challengeObject in MultiplayerGameManager.ActiveChallengeObjects) {
            if(challengeObject.GetState().Equals("ISSUED")) {
                numberOfIssuedMatches++;
            }
        }

        if(numberOfIssuedMatches >= 3) {
            var errorScreen = Instantiate(Resources.Load("Prefabs/ErrorPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
            if(errorScreen != null) {
                errorScreen.GetComponent<ErrorScreenHandler>().SetupErrorScreen(ScriptLocalization.Matching, ScriptLocalization.Maximum_issued_text);
            }
            PlayGameButton.interactable = true;
            return;
        }

        // Kept in a field so that each later callback can remove the loading screen.
        _loadingScreenGameObject = Instantiate(Resources.Load("Prefabs/LoadingPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;

        // Asks for up to 15 public challenges. If none come back, or if every challenger already
        // has a duel with this account, a new duel is created; otherwise the first challenge from
        // a new opponent is joined and the loop returns.
        new FindChallengeRequest().SetAccessType("PUBLIC").SetCount(15).Send(
            (response) => {
                if(!response.HasErrors) {

                    if(!response.ChallengeInstances.Any()) {
                        CreateNewChallenge();
                        // Raised right after the create request is sent, before it answers.
                        MultiplayerGameManager.NumberOfActiveChallenges++;
                    } else {


                        foreach(var challengeInstance in response.ChallengeInstances) {
                            if(!MultiplayerGameManager.InBattleWithPlayerId(challengeInstance.Challenger.Id)) {
                                JoinChallenge(challengeInstance);
                                return;
                            }
                        }

                        CreateNewChallenge();
                        MultiplayerGameManager.NumberOfActiveChallenges++;
                    }
                } else {

                    if(_loadingScreenGameObject != null)
                        Destroy(_loadingScreenGameObject);

                    if(PopupManager.Instance != null) {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                    }

                    PlayGameButton.interactable = true;
                }
            },
            (error) => {
                if(_loadingScreenGameObject != null)
                    Destroy(_loadingScreenGameObject);

                if(PopupManager.Instance != null) {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                PlayGameButton.interactable = true;
            });
    }

    private void CreateNewChallenge() {
        // The same time, seven days from now in UTC, is used for both the end time and the expiry.
        var endTime = System.DateTime.UtcNow.AddDays(7);

        // Exactly two players, and the duel starts by itself once the second player joins. On
        // success the full challenge is fetched by its id before it is added locally.
        new CreateChallengeRequest().SetAccessType("PUBLIC")
            .SetAutoStartJoinedChallengeOnMaxPlayers(true)
            .SetChallengeShortCode("duel")
            .SetMaxPlayers(2)
            .SetMinPlayers(2)
            .SetEndTime(endTime)
            .SetExpiryTime(endTime).Send(
               (response) => {
                   if(!response.HasErrors) {
                       GetUpdatedChallengeObject(response.ChallengeInstanceId);
                   } else {

                       // No duel was made, so the count raised for it is taken back.
                       MultiplayerGameManager.NumberOfActiveChallenges--;
                       if(_loadingScreenGameObject != null)
                           Destroy(_loadingScreenGameObject);

                       if(PopupManager.Instance != null) {
                           PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                       }
                       PlayGameButton.interactable = true;
                   }
               },
               (error) => {

                   // The error callback takes the count back down in the same way.
                   MultiplayerGameManager.NumberOfActiveChallenges--;
                   if(_loadingScreenGameObject != null)
                       Destroy(_loadingScreenGameObject);
                   if(PopupManager.Instance != null) {
                       PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                   }
                   PlayGameButton.interactable = true;
               });
    }

    /// <summary>
    /// The loading screen is removed first in every outcome. Only a Joined value that is present
    /// and true counts as joined, and a missing or false value shows the timeout modal.
    /// </summary>
    private void JoinChallenge(FindChallengeResponse._Challenge challenge) {

        new JoinChallengeRequest().SetChallengeInstanceId(challenge.ChallengeId).Send(
            (response) => {
                if(_loadingScreenGameObject != null)
                    Destroy(_loadingScreenGameObject);

                if(!response.HasErrors) {
                    if(response.Joined.HasValue && response.Joined.Value) {
                        PlayGameButton.interactable = true;
                    } else {
                        if(PopupManager.Instance != null) {
                            PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                        }
                        PlayGameButton.interactable = true;
                    }
                } else {
                    if(PopupManager.Instance != null) {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                    }
                    PlayGameButton.interactable = true;
                }
            },
            (error) => {

                if(_loadingScreenGameObject != null)
                    Destroy(_loadingScreenGameObject);

                if(PopupManager.Instance != null) {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                PlayGameButton.interactable = true;
            });
    }

    /// <summary>
    /// Wraps the fetched challenge in a ChallengeObject for
    /// MultiplayerGameManager.AddNewActiveChallenge.
    /// </summary>
    private void GetUpdatedChallengeObject(string challengeId) {
        new GetChallengeRequest().SetChallengeInstanceId(challengeId).Send(
            (response) => {

                if(!response.HasErrors) {

                    if(_loadingScreenGameObject != null)
                        Destroy(_loadingScreenGameObject);

                    MultiplayerGameManager.AddNewActiveChallenge(new ChallengeObject(response.Challenge));
                    PlayGameButton.interactable = true;
                } else {
                    if(_loadingScreenGameObject != null)
                        Destroy(_loadingScreenGameObject);

                    if(PopupManager.Instance != null) {
                        PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                    }
                    PlayGameButton.interactable = true;
                }
            },
            (error) => {
                if(_loadingScreenGameObject != null)
                    Destroy(_loadingScreenGameObject);

                if(PopupManager.Instance != null) {
                    PopupManager.Instance.DisplayModal(PopupManager.ModalType.ConnectionTimeout);
                }
                PlayGameButton.interactable = true;
            });

    }

    private void PlayGame() {
        // Without a GameSparks connection, a modal with one confirm action is shown; that action
        // removes its listeners, destroys it and loads the main menu. The button stays disabled in
        // this case.
        if(!GS.Authenticated) {
            var dialog = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
            dialog.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Connection_error_title, ScriptLocalization.Connection_error_text, null, null, true, () => {
                dialog.GetComponent<ModalScreenHandler>().RemoveListeners();
                Destroy(dialog);
                SceneManagement.LoadMainMenu();
            }, string.Empty, string.Empty);
            return;
        }

        // The duel lists may have been rebuilt during the punch tween and hold no my-turn duel any
        // more; the button then shows "Find duel" again.
        if(_myTurnChallengeObject == null) {
            PlayGameButton.interactable = true;
            return;
        }

        // The chosen duel and its parsed game data are stored in GameManager for the match
        // overview scene, and a duel with no game data leaves CurrentMultiplayerMatch null.
        GameManager.CurrentGamesparksChallenge = _myTurnChallengeObject;
        var data = _myTurnChallengeObject.GetGameData();
        if(data != null) {
            GameManager.CurrentMultiplayerMatch = MultiplayerQuizSerializer.JsonToMultiplayerMatch(data);
        } else {
            GameManager.CurrentMultiplayerMatch = null;
        }
        SceneManagement.LoadMultiplayerMatchOverview();
    }
}
