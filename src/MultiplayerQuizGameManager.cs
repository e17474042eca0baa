/*
 * Runs one player's turn of a multiplayer flag quiz. Each question shows a flag with four named
 * answer buttons and a 15-second countdown, and its result is recorded on
 * GameManager.CurrentMultiplayerMatch. After the turn's last question, the serialized match is
 * sent to GameSparks as a challenge event. Control runs from Start and
 * InitializeMultiplayerQuizRound through the start button, StartRound and the intro tweens to
 * MakeGamePlayable; then either a tap in HandleUserSelection or the end of the fill tween closes
 * the question, and both paths lead into AdvanceGame. AdvanceGame fades to StartSecondRound for
 * the next question, or ends the turn in TakeTurn, after a consent prompt when one is pending.
 * _correctChoice, set when the labels are filled, is shared by answer checking, result colouring
 * and hint removal, and _adType tells the shared ad callbacks whether a hint video or an
 * end-of-turn video just closed.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Its coroutines are started with CancelWith(gameObject), so destroying this object, for example
/// on a scene load, stops both the running timer and the countdown.
/// </summary>
public class MultiplayerQuizGameManager : MonoBehaviour
{
    public SpriteRenderer BackgroundImage;
    /// <summary>
    /// The code indexes these as answers 0 to 3, so at least four entries are needed.
    /// ActivateButtons and DeactivateButtons loop over the whole array.
    /// </summary>
    public Button[] ChoiceButtons;
    public Button RequestHintButton;
    public TextMeshProUGUI RequestHintText;
    public TextMeshProUGUI CountdownText;
    public TextMeshProUGUI TimeLeftText;
    public Image TimeLeftFillbar;
    public Image BlackOverlayImage;
    public FlagTextureSwitcher FlagTextureSwitcher;
    public SpriteRenderer BackgroundSpriteRenderer;
    public GameObject StartScreenGameObject;
    public Button StartButton;
    /// <summary>
    /// Shown while a hint ad is pending. It is hidden again by the hint paths of AfterSuccessfulAd
    /// and AfterFailedAd.
    /// </summary>
    public GameObject WaitingForAdGameObject;

    private QuizRound _currentQuizRound;

    /// <summary>
    /// Seconds shown in TimeLeftText. RunTimer displays the value and then decrements it once per
    /// second, so the text runs 15s, 14s … 0s over 16 ticks; ResetTimer puts it back to 15 between
    /// questions.
    /// </summary>
    private int _timeLeft = 15;
    /// <summary>
    /// Index (0 to 3) of the button carrying the right answer. A Prepare...Names method picks it at
    /// random, and HandleUserSelection, PlayTweeners and RemoveTwoWrongAnswers all read it.
    /// </summary>
    private int _correctChoice;
    private int _selectedChoice;
    /// <summary>
    /// The 15-second fill-bar tween; its onComplete is the timeout. It is paused for a hint ad and
    /// killed when an answer is tapped.
    /// </summary>
    private Tweener _activeTimerTweener;
    /// <summary>
    /// Runs alongside _activeTimerTweener over the same 15 seconds and is paused, resumed and
    /// killed together with it.
    /// </summary>
    private Tweener _colorTweener;
    /// <summary>
    /// Slots 0 to 3 hold the scale tweens from PlayTweeners: slot 0 is the tapped button and slots
    /// 1 to 3 are the others. Slots 4 to 7 hold the text colour tweens: slot 4 is the correct
    /// button and slots 5 to 7 are the wrong ones. ResetTweeners rewinds all eight between
    /// questions.
    /// </summary>
    private Tweener[] _activeButtonTweeners = new Tweener[8];

    /// <summary>
    /// Defaults to EndTurnAfterAd and is switched to Hint only while a hint video is pending; each
    /// hint outcome sets it back, so a later end-of-turn ad takes the right branch.
    /// </summary>
    private MultiplayerAds _adType;

    /// <summary>
    /// While true, RunTimer keeps looping but neither decrements nor redraws the seconds, so the
    /// text countdown freezes during a hint ad.
    /// </summary>
    private bool _pausedForAd;
    /// <summary>
    /// Set on the first tap of a question so later taps are ignored; StartSecondRound clears it.
    /// </summary>
    private bool _answerSelected;

    /// <summary>
    /// Zero-based index of the current question within this turn. It starts at 0 and AdvanceGame
    /// compares it with QuestionsPerRound to decide whether another question follows.
    /// </summary>
    private int _nth_question;
    
    /// <summary>
    /// Kept so HandleUserSelection can stop the seconds countdown as soon as an answer is tapped.
    /// </summary>
    private MovementEffects.CoroutineHandle _timerRoutine;

    /// <summary>
    /// Tells AfterSuccessfulAd and AfterFailedAd what the closed ad was for. EndTurnAfterAd returns
    /// to the multiplayer menu either way, while Hint removes two wrong answers on success and
    /// resumes the paused question either way.
    /// </summary>
    public enum MultiplayerAds
    {
        EndTurnAfterAd,
        Hint
    }

    /// <summary>
    /// Sets up the first question behind the start screen. Labels, flag and listeners are ready
    /// before the player taps Start, but the timer only begins after StartRound's intro.
    /// </summary>
    void Start()
    {
        // The quiz background stays hidden behind the start screen until StartRound shows it.
        BackgroundSpriteRenderer.gameObject.SetActive(false);

        // Fades the overlay from its current colour to transparent over 0.3 s. On completion it is
        // switched off and reset to opaque black, so the From() fade in AdvanceGame later has a
        // fully black target to fade in to.
        BlackOverlayImage.DOFade(0f, .3f).SetEase(Ease.Linear).onComplete += () => 
        { 
            BlackOverlayImage.gameObject.SetActive(false);
            BlackOverlayImage.color = Color.black;
        };

        BlackOverlayImage.gameObject.SetActive(true);

        StartScreenGameObject.SetActive(true);

        // The static flag makes the welcome announcement play only the first time this scene
        // starts while the flag is false; every later load skips it.
        if(!GameManager.FirstGameSoundPlayed)
        {
            QuizAudioPlayer.Instance.PlayWelcomeAnnounce();
            GameManager.FirstGameSoundPlayed = true;
        }

        _adType = MultiplayerAds.EndTurnAfterAd;

        // NextQuestion on the match selects which entry of RoundsToPlay this turn opens with;
        // StartSecondRound advances the same index for each further question.
        _currentQuizRound = GameManager.CurrentMultiplayerMatch.RoundsToPlay[GameManager.CurrentMultiplayerMatch.NextQuestion];

        Debug.Log("First round: " + GameManager.CurrentMultiplayerMatch.NextQuestion);

        InitializeMultiplayerQuizRound();
    }

    /// <summary>
    /// Runs after the start-button punch, and directly from StartSecondRound for each later
    /// question. Buttons are disabled first so nothing can be tapped during the intro; the intro's
    /// last tween re-enables them through MakeGamePlayable.
    /// </summary>
    void StartRound()
    {
        DeactivateButtons();
        PlayIntroTweeners();
        BackgroundSpriteRenderer.gameObject.SetActive(true);
        StartScreenGameObject.SetActive(false);
        // PunchAndStartRound disabled the start button to block a double start; it is re-enabled
        // here now that the start screen is hidden.
        StartButton.interactable = true;
    }

    /// <summary>
    /// From() tweens animate from the given value back to the object's current value, so each
    /// element grows or fades into its normal state. The four answer buttons enter in steps: starts
    /// at 0.1, 0.5, 0.9 and 1.3 s, each 0.4 s long, so the last one finishes at 1.7 s and hands
    /// over to MakeGamePlayable.
    /// </summary>
    void PlayIntroTweeners()
    {
        TimeLeftText.gameObject.SetActive(false);
        // The fill bar fades in over 2 s after a 0.1 s delay, so it is still fading when the
        // question becomes playable at 1.7 s.
        TimeLeftFillbar.DOFade(0f, 2f).From().SetDelay(.1f);
        // The hint button, its label and RequestHintText fade in from 2.0 to 2.3 s, after
        // ActivateButtons has already made the hint button interactable.
        RequestHintButton.GetComponent<Image>().DOFade(0f, .3f).From().SetDelay(2f).SetEase(Ease.OutQuad);
        RequestHintButton.GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, .3f).From().SetDelay(2f).SetEase(Ease.OutQuad);
        RequestHintText.DOFade(0f, .3f).From().SetDelay(2f).SetEase(Ease.OutQuad);

        ChoiceButtons[0].transform.DOScale(1.15f, .4f).From().SetDelay(.1f).SetEase(Ease.OutQuad);
        ChoiceButtons[0].GetComponent<Image>().DOFade(0f, .4f).From().SetDelay(.1f).SetEase(Ease.OutQuad);
        ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, .4f).From().SetDelay(.1f).SetEase(Ease.OutQuad);

        ChoiceButtons[1].transform.DOScale(1.15f, .4f).From().SetDelay(.5f).SetEase(Ease.OutQuad);
        ChoiceButtons[1].GetComponent<Image>().DOFade(0f, .4f).From().SetDelay(.5f).SetEase(Ease.OutQuad);
        ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, .4f).From().SetDelay(.5f).SetEase(Ease.OutQuad);

        ChoiceButtons[2].transform.DOScale(1.15f, .4f).From().SetDelay(.9f).SetEase(Ease.OutQuad);
        ChoiceButtons[2].GetComponent<Image>().DOFade(0f, .4f).From().SetDelay(.9f).SetEase(Ease.OutQuad);
        ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, .4f).From().SetDelay(.9f).SetEase(Ease.OutQuad);

        ChoiceButtons[3].transform.DOScale(1.15f, .4f).From().SetDelay(1.3f).SetEase(Ease.OutQuad);
        ChoiceButtons[3].GetComponent<Image>().DOFade(0f, .4f).From().SetDelay(1.3f).SetEase(Ease.OutQuad);
        // Only this last tween carries the hand-over, so the timer starts once all four buttons
        // have finished appearing.
        ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, .4f).From().SetDelay(1.3f).SetEase(Ease.OutQuad).onComplete += () =>
        {
            TimeLeftText.DOFade(0f, .3f).From().SetEase(Ease.OutQuad);
            TimeLeftText.gameObject.SetActive(true);
            MakeGamePlayable();
        };
    }

    /// <summary>
    /// Enables answering and starts both clocks together: the coroutine that counts seconds in text
    /// and the 15-second fill tween whose completion is the timeout.
    /// </summary>
    void MakeGamePlayable()
    {
        ActivateButtons();
        // CancelWith ties the coroutine to this object. The handle is stored so a tap can kill it.
        _timerRoutine = Timing.RunCoroutine(RunTimer().CancelWith(gameObject), Segment.Update);
        StartTimerTween();
    }

    /// <summary>
    /// Counts down in whole seconds. Each tick first draws the current value and then decrements
    /// it. From 15 this gives 16 ticks, ending when _timeLeft reaches -1. The timer sound plays on
    /// the ticks showing 5 down to 0, which is six times. When _pausedForAd is set, the loop only
    /// waits, so the shown number holds still.
    /// </summary>
    IEnumerator<float> RunTimer()
    {
        while (_timeLeft >= 0)
        {
            if (!_pausedForAd)
            {
                if (_timeLeft <= 5)
                {
                    QuizAudioPlayer.Instance.PlayTimerSound();
                }

                TimeLeftText.text = _timeLeft + "s";
                _timeLeft--;
            }
            // The wait happens whether or not the timer is paused, so a paused timer is polled
            // again each second.
            yield return Timing.WaitForSeconds(1f);
        }
    }
    
    /// <summary>
    /// Called when a video was skipped, failed to play or was not ready. For a hint, the question
    /// resumes without removing answers and the ads counter is left unchanged. For the end-of-turn
    /// ad, the counter is reset and the turn ends as if the ad had been watched.
    /// </summary>
    void AfterFailedAd()
    {
        switch (_adType)
        {
            case MultiplayerAds.Hint:
                // No ads available, show failure notification that ad could not be fetched and then return to app.
                GameObject modal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                // Instantiate followed by "as GameObject" yields null if the loaded prefab is
                // missing or has another type. In that case the question resumes at once, with no
                // notice shown.
                if (modal != null)
                {
                    // The question stays paused until the notice is closed, because the resume
                    // steps run only in this close callback.
                    modal.GetComponent<ModalScreenHandler>().SetUpModal(I2.Loc.ScriptLocalization.Connection_error_title, I2.Loc.ScriptLocalization.Ad_error, null, null, true, () =>
                    {
                        WaitingForAdGameObject.SetActive(false);
                        RequestHintButton.interactable = true;
                        _pausedForAd = false;
                        _activeTimerTweener.Play();
                        _colorTweener.Play();
                        _adType = MultiplayerAds.EndTurnAfterAd;
                        Destroy(modal);
                    });
                }
                else
                {
                    WaitingForAdGameObject.SetActive(false);
                    RequestHintButton.interactable = true;
                    _pausedForAd = false;
                    _activeTimerTweener.Play();
                    _colorTweener.Play();
                    _adType = MultiplayerAds.EndTurnAfterAd;
                }
                break;
            // Resetting the counter here means a failed forced ad does not make the player face
            // another forced ad right after the next question.
            case MultiplayerAds.EndTurnAfterAd:
                GameManager.CurrentGameState.ResetMPAdsCounter();
                SceneManagement.LoadMultiplayerMenu();
                break;
            default:
                break;
        }
    }
    
    // Quiz, if user chose to watch an Video Ad instead of forceclosing
    void AfterSuccessfulAd()
    {
        // The hint path restores the timers as AfterFailedAd does, but also hides the hint
        // controls and removes two wrong answers. The end-of-turn path returns to the multiplayer
        // menu.
        switch (_adType)
        {
            case MultiplayerAds.Hint:
                // Ad > Content Remove 2 wrong answers for this turn
                // Set flag to prohibit further hint usage
                AnalyticsHelper.UserWatchedMultiplayerJokerAd();
                WaitingForAdGameObject.SetActive(false);
                RequestHintButton.gameObject.SetActive(false);
                RequestHintText.gameObject.SetActive(false);
                // Marks the hint as used on the match; on later questions MapButtons reads
                // GetHintUsageStatus and hides the hint controls.
                GameManager.CurrentMultiplayerMatch.UseHint();
                GameManager.CurrentGameState.ResetMPAdsCounter();
                // This needs _correctChoice for the current question, which the Prepare...Names
                // method set before the question started.
                RemoveTwoWrongAnswers();
                _pausedForAd = false;
                _activeTimerTweener.Play();
                _colorTweener.Play();
                _adType = MultiplayerAds.EndTurnAfterAd;
                break;
            case MultiplayerAds.EndTurnAfterAd:
                // The forced-ad counter is reset only after the ad ends, whether it finished here
                // or failed in AfterFailedAd.
                AnalyticsHelper.UserWatchedMultiplayerForcedAd();
                GameManager.CurrentGameState.ResetMPAdsCounter();
                SceneManagement.LoadMultiplayerMenu();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs once from Start and again from StartSecondRound for every further question, refreshing
    /// labels, flag and button listeners.
    /// </summary>
    void InitializeMultiplayerQuizRound()
    {
        PrepareQuizInterface();
        MapButtons();
    }

    void PrepareQuizInterface()
    {
        // Buttons hidden by the hint are shown again first, so their labels can be found and
        // filled.
        ActivateButtons();

        // Prepare question & buttons for the round's question type
        switch (_currentQuizRound.QuestionType)
        {
            case GameManager.QuestionType.CountryFlag:
                PrepareWhichCountryFlagIsThis();
                break;
            case GameManager.QuestionType.HistoricFlag:
                PrepareWhichCountryHistoricFlagIsThis();
                break;
            case GameManager.QuestionType.ProvincialFlag:
                PrepareWhichCountryProvincialFlagIsThis();
                break;
            case GameManager.QuestionType.MilitaryFlag:
                PrepareWhichCountryMilitaryFlagIsThis();
                break;
            // Any other question type leaves the button labels and _correctChoice as they were
            // from the previous question.
            default:
                break;
        }

        // The flag image comes from ActiveFlag, the same flag whose Name the Prepare method put on
        // the correct button.
        FlagTextureSwitcher.SetFlag(_currentQuizRound.ActiveFlag.ImageFileName);
    }

    /// <summary>
    /// Both tweens run linearly over 15 seconds from the bar's current state, which ResetTimer sets
    /// to full and green between questions. The fill tween's completion handles running out of
    /// time.
    /// </summary>
    void StartTimerTween()
    {

        _activeTimerTweener = TimeLeftFillbar.DOFillAmount(0f, 15f).SetEase(Ease.Linear).SetLoops(0);
        _colorTweener = TimeLeftFillbar.DOColor(Color.red, 15f).SetEase(Ease.Linear).SetLoops(0);

        // Runs only if the fill reaches zero before an answer kills the tween, or after the pause
        // for a hint ad is lifted. A timeout counts toward the ads counter like any answer.
        // PlayTweeners(-1) skips the scale tweens and only colours the answers, and the question
        // is scored as wrong.
        _activeTimerTweener.onComplete += () =>
        {
            GameManager.CurrentGameState.IncreaseMPAdsCounter();
            DeactivateButtons();
            PlayTweeners(-1); // Timeout case resulting in wrong answer
            HandleWrongAnswer();
        };
    }

    /// <summary>
    /// Handles a tap on answer button 0–3. _answerSelected makes only the first tap of a question
    /// count, so a double tap cannot record two answers or start two AdvanceGame countdowns.
    /// StartSecondRound clears the flag for the next question.
    /// </summary>
    void HandleUserSelection(int choice)
    {
        if (_answerSelected)
        {
            return;
        }
        _answerSelected = true;

        QuizAudioPlayer.Instance.PlayMenuButtonSound();
        DeactivateButtons();
        // The timers are stopped before anything else, so the fill tween cannot fire its timeout
        // branch while this answer is being handled.
        Timing.KillCoroutines(_timerRoutine);
        _colorTweener.Kill();
        _activeTimerTweener.Kill();

        // Without a GameSparks session the answer is neither scored nor counted, and the player is
        // sent to the main menu. _answerSelected stays set, so no further taps are handled on this
        // screen.
        if (!GameSparks.Core.GS.Authenticated)
        {
            GameObject modal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
            if (modal != null)
            {
                modal.GetComponent<ModalScreenHandler>().SetUpModal(I2.Loc.ScriptLocalization.Connection_error_title, I2.Loc.ScriptLocalization.Connection_error_text, null, null, true, () =>
                {
                    modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                    Destroy(modal);
                    SceneManagement.LoadMainMenu();
                });
            }
            else
            {
                SceneManagement.LoadMainMenu();
            }
            return;
        }

        // PlayTweeners reads _correctChoice, which was fixed when the labels were filled, so the
        // colouring and the scoring below agree on which button was right.
        PlayTweeners(choice);

        // add up number of mp rounds played
        GameManager.CurrentGameState.IncreaseMPAdsCounter();

        _selectedChoice = choice;

        // Example: if the right name was placed on button 2 and the player tapped button 2, the
        // answer is recorded as correct; a tap on 0, 1 or 3 is recorded as wrong.
        if (_correctChoice == _selectedChoice)
        {
            HandleCorrectAnswer();
        }
        else
        {
            HandleWrongAnswer();
        }
    }

    void HandleWrongAnswer()
    {
        // User didnt select correct flag -> wrong answer
        GameManager.CurrentMultiplayerMatch.SetAnswerResult(false);
        // The wrong-answer and correct-answer paths differ only in the result passed to
        // SetAnswerResult; both continue into the same AdvanceGame countdown.
        Timing.RunCoroutine(AdvanceGame().CancelWith(gameObject), Segment.Update);
    }

    void HandleCorrectAnswer()
    {
        GameManager.CurrentMultiplayerMatch.SetAnswerResult(true);
        Timing.RunCoroutine(AdvanceGame().CancelWith(gameObject), Segment.Update);
    }

    /// <summary>
    /// Advances the match, then shows a countdown before moving on. With timer starting at 4, the
    /// first second shows nothing, and the following seconds show 3, 2 and 1 with a tick and a
    /// shrinking digit, so about 4 s pass in total. After that it either starts the next question
    /// or ends the turn.
    /// </summary>
    IEnumerator<float> AdvanceGame()
    {
        // AdvanceRound is called at the start, before the countdown, so the match has moved past
        // this question even if the scene is left during the countdown.
        GameManager.CurrentMultiplayerMatch.AdvanceRound();

        // Print countdown
        int timer = 4;
        while (timer > 0)
        {
            if (timer <= 3)
            {
                QuizAudioPlayer.Instance.PlayTimerSound();
                CountdownText.text = timer.ToString();
                // The scale is reset to full before each shrink, because the previous digit's
                // tween leaves the text at scale 0.
                CountdownText.transform.localScale = new Vector3(1, 1, 1);
                CountdownText.gameObject.SetActive(true);
                CountdownText.transform.DOScale(0f, .8f).SetEase(Ease.OutQuad).SetLoops(0);
            }
            timer--;
            yield return Timing.WaitForSeconds(1f);
        }

        // Example with QuestionsPerRound 2: after the first question, 0 + 1 < 2, so another
        // question follows; after the second, 1 + 1 < 2 is false, so the turn ends.
        if (_nth_question + 1 < GameManager.CurrentMultiplayerMatch.QuestionsPerRound)
        {
            // From() fades the overlay in from transparent to opaque black. StartSecondRound runs
            // only once the screen is fully covered, so the next question's labels change out of
            // sight.
            BlackOverlayImage.DOFade(0f, .25f).SetEase(Ease.Linear).From().onComplete += StartSecondRound;
            BlackOverlayImage.gameObject.SetActive(true);
        }
        else
        {
            // The consent prompt is shown only when it is still unanswered and the player is not a
            // child. The end-of-turn steps then wait for HandleConsentResult.
            if (GameManager.FirebaseConsentUnanswered && !GameManager.PlayerIsChild)
            {
                // The handler is subscribed before asking, so it is in place even if the answer
                // arrives during the call.
                GdprManager.ConsentQuestionAnswered += HandleConsentResult;
                GdprManager.Instance.AskForConsent(GdprConsentController.ConsentTypes.FirebaseRegistration);
            }
            else
            {
                TakeEndOfTurnSteps();
            }
        }
    }

    /// <summary>
    /// The finished state of the whole match decides whether TakeTurn reports gameState 1 or 0.
    /// </summary>
    void TakeEndOfTurnSteps()
    {
        if (GameManager.CurrentMultiplayerMatch.IsGameFinished())
        {
            TakeTurn(true);
        }
        else
        {
            TakeTurn(false);
        }
    }

    /// <summary>
    /// Whatever the answer, the turn is still completed. A granted consent first refreshes the
    /// saved GDPR data and runs the Firebase check.
    /// </summary>
    void HandleConsentResult(bool consentgranted)
    {
        if (consentgranted)
        {
            GameManager.Instance.RefreshSavedGdprData();
            GameManager.Instance.CheckForFirebase();
        }

        // Unsubscribing stops a later consent answer elsewhere in the game from running this
        // scene's end-of-turn steps again.
        GdprManager.ConsentQuestionAnswered -= HandleConsentResult;
        TakeEndOfTurnSteps();
    }

    /// <summary>
    /// Puts the text, fill and colour back to their starting state, so the next StartTimerTween
    /// again runs from full to empty and from green to red.
    /// </summary>
    void ResetTimer()
    {
        _timeLeft = 15;
        TimeLeftText.text = _timeLeft + "s";
        TimeLeftFillbar.fillAmount = 1f;
        TimeLeftFillbar.color = new Color(76f / 255f, 184 / 255f, 103f / 255f);
    }

    /// <summary>
    /// Each tween stored in _activeButtonTweeners was made with SetAutoKill(false), so it still
    /// exists after playing and Rewind can return button scale and text colour to their starting
    /// values.
    /// </summary>
    void ResetTweeners()
    {
        foreach (Tweener tween in _activeButtonTweeners)
        {
            tween.Rewind();
        }
    }

    /// <summary>
    /// Runs once the overlay is fully black after a question. It resets per-question state, loads
    /// the next round from the match and replays the intro. The overlay then fades out with the
    /// same completion handler that Start uses.
    /// </summary>
    void StartSecondRound()
    {
        _answerSelected = false;
        ResetTweeners();
        ResetTimer();

        // _nth_question counts questions inside this turn, while NextQuestion indexes RoundsToPlay
        // on the match, so both move forward together.
        _nth_question++;
        GameManager.CurrentMultiplayerMatch.NextQuestion++;

        // The round must be read before InitializeMultiplayerQuizRound, since labels,
        // _correctChoice and the flag all come from _currentQuizRound.
        _currentQuizRound = GameManager.CurrentMultiplayerMatch.RoundsToPlay[GameManager.CurrentMultiplayerMatch.NextQuestion];

        Debug.Log("Second round: " + GameManager.CurrentMultiplayerMatch.NextQuestion);

        InitializeMultiplayerQuizRound();
        StartRound();

        BlackOverlayImage.DOFade(0f, .3f).SetEase(Ease.Linear).onComplete += () => 
        {
            BlackOverlayImage.gameObject.SetActive(false);
            BlackOverlayImage.color = Color.black;
        };
    }

    /// <summary>
    /// Reports the finished turn to GameSparks. gameState is 1 when the match is finished and 0
    /// otherwise, and the event also carries the serialized match and both scores. On success it
    /// either shows a forced ad or returns to the multiplayer menu. Both an error response and a
    /// failed request show a connection notice that leads to the main menu.
    /// </summary>
    void TakeTurn(bool gameFinished)
    {
        int gameState = 0;

        if (gameFinished)
        {
            gameState = 1;
        }

        // CalculateNextQuestion runs before serializing, so the JSON sent to the server already
        // includes its result.
        GameManager.CurrentMultiplayerMatch.CalculateNextQuestion();

        string gameData = MultiplayerQuizSerializer.MultiplayerMatchToJson(GameManager.CurrentMultiplayerMatch);

        new GameSparks.Api.Requests.LogChallengeEventRequest()
                .SetEventKey("QuizTurnTaken")
                .SetChallengeInstanceId(GameManager.CurrentGamesparksChallenge.GetChallengeId())
                .SetEventAttribute("challengeId", GameManager.CurrentGamesparksChallenge.GetChallengeId())
                .SetEventAttribute("gameData", gameData)
                .SetEventAttribute("gameState", gameState)
                .SetEventAttribute("p1score", GameManager.CurrentMultiplayerMatch.PlayerOneScore)
                .SetEventAttribute("p2score", GameManager.CurrentMultiplayerMatch.PlayerTwoScore)
                .Send((response) =>
                {
                    // The forced video is shown only when the saved state reports 6 or more
                    // multiplayer answers without an ad; the menu load then happens in the ad
                    // callbacks.
                    if (!response.HasErrors)
                    {
                        // forced ad after 6th answered question
                        if (GameManager.CurrentGameState.MultiplayerAnswersWithoutAd >= 6)
                        {
                            AnalyticsHelper.UserRequestedMultiplayerForcedAd();
                            // Sets the end-of-turn branch explicitly, so the ad callbacks return
                            // to the multiplayer menu instead of resuming a question.
                            _adType = MultiplayerAds.EndTurnAfterAd;
                            ShowAd();
                        }
                        else
                        {
                            SceneManagement.LoadMultiplayerMenu();
                        }                        
                    }
                    
                    else // Challenge was not taken, log error and return to main menu.
                    {
                        // Network error handling
                        GameObject modal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                        // Closing the notice removes its listeners and destroys it before the main
                        // menu loads.
                        modal.GetComponent<ModalScreenHandler>().SetUpModal(I2.Loc.ScriptLocalization.Connection_error_title, I2.Loc.ScriptLocalization.Connection_error_text, null, null, true, () =>
                        {
                            modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                            Destroy(modal);
                            SceneManagement.LoadMainMenu();
                        });
                    }
                },
                (error) =>
                {
                    GameObject modal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                    modal.GetComponent<ModalScreenHandler>().SetUpModal(I2.Loc.ScriptLocalization.Connection_error_title, I2.Loc.ScriptLocalization.Connection_error_text, null, null, true, () =>
                    {
                        modal.GetComponent<ModalScreenHandler>().RemoveListeners();
                        Destroy(modal);
                        SceneManagement.LoadMainMenu();
                    });
                });
    }

    void SetBackgroundImage()
    {

    }

    /// <summary>
    /// Hides the BackgroundImage sprite's object.
    /// </summary>
    void HideBackgroundImage()
    {
        BackgroundImage.gameObject.SetActive(false);
    }
    
    void PrepareWhichCountryFlagIsThis()
    {
        PrepareButtonsWithCountryNames();
    }

    void PrepareWhichCountryHistoricFlagIsThis()
    {
        PrepareButtonsWithHistoricNames();
    }
    void PrepareWhichCountryProvincialFlagIsThis()
    {
        PrepareButtonsWithCountryProvincialNames();
    }

    void PrepareWhichCountryMilitaryFlagIsThis()
    {
        PrepareButtonsWithMilitaryNames();
    }

    /// <summary>
    /// Picks the correct button with Next(4), giving 0 to 3. That index gets ActiveFlag.Name, and
    /// the other three buttons, in ascending order, get the first country flag name of
    /// WrongCountries 0, 1 and 2. Example: pick 2 gives button 2 the right name and buttons 0, 1
    /// and 3 the wrong names 0, 1 and 2. This needs at least three wrong countries, each with at
    /// least one country flag.
    /// </summary>
    void PrepareButtonsWithCountryNames()
    {
        int correctAnswerButton = GameManager.RandomGenerator.Next(4);

        switch (correctAnswerButton)
        {
            case 0:
                _correctChoice = 0;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].CountryFlags[0].Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].CountryFlags[0].Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].CountryFlags[0].Name;
                break;
            case 1:
                _correctChoice = 1;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].CountryFlags[0].Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].CountryFlags[0].Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].CountryFlags[0].Name;
                break;
            case 2:
                _correctChoice = 2;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].CountryFlags[0].Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].CountryFlags[0].Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].CountryFlags[0].Name;
                break;
            case 3:
                _correctChoice = 3;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].CountryFlags[0].Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].CountryFlags[0].Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].CountryFlags[0].Name;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same placement as PrepareButtonsWithCountryNames, but the wrong answers come from each wrong
    /// country's first historic flag.
    /// </summary>
    void PrepareButtonsWithHistoricNames()
    {
        int correctAnswerButton = GameManager.RandomGenerator.Next(4);

        switch (correctAnswerButton)
        {
            case 0:
                _correctChoice = 0;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].HistoricFlags[0].Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].HistoricFlags[0].Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].HistoricFlags[0].Name;
                break;
            case 1:
                _correctChoice = 1;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].HistoricFlags[0].Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].HistoricFlags[0].Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].HistoricFlags[0].Name;
                break;
            case 2:
                _correctChoice = 2;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].HistoricFlags[0].Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].HistoricFlags[0].Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].HistoricFlags[0].Name;
                break;
            case 3:
                _correctChoice = 3;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].HistoricFlags[0].Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].HistoricFlags[0].Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].HistoricFlags[0].Name;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same placement as PrepareButtonsWithCountryNames, but the wrong answers come from each wrong
    /// country's first military flag.
    /// </summary>
    void PrepareButtonsWithMilitaryNames()
    {
        int correctAnswerButton = GameManager.RandomGenerator.Next(4);

        switch (correctAnswerButton)
        {
            case 0:
                _correctChoice = 0;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].MilitaryFlags[0].Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].MilitaryFlags[0].Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].MilitaryFlags[0].Name;
                break;
            case 1:
                _correctChoice = 1;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].MilitaryFlags[0].Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].MilitaryFlags[0].Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].MilitaryFlags[0].Name;
                break;
            case 2:
                _correctChoice = 2;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].MilitaryFlags[0].Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].MilitaryFlags[0].Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].MilitaryFlags[0].Name;
                break;
            case 3:
                _correctChoice = 3;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[0].MilitaryFlags[0].Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[1].MilitaryFlags[0].Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.WrongCountries[2].MilitaryFlags[0].Name;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same placement as the other Prepare methods, using the first provincial flag of each wrong
    /// country. The three names are read once before the switch.
    /// </summary>
    void PrepareButtonsWithCountryProvincialNames()
    {

        string wrongCountry1Name = _currentQuizRound.WrongCountries[0].ProvincialFlags[0].Name;
        string wrongCountry2Name = _currentQuizRound.WrongCountries[1].ProvincialFlags[0].Name;
        string wrongCountry3Name = _currentQuizRound.WrongCountries[2].ProvincialFlags[0].Name;

        int correctAnswerButton = GameManager.RandomGenerator.Next(4);

        switch (correctAnswerButton)
        {
            case 0:
                _correctChoice = 0;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry1Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry2Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry3Name;
                break;
            case 1:
                _correctChoice = 1;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry1Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry2Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry3Name;
                break;
            case 2:
                _correctChoice = 2;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry1Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry2Name;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry3Name;
                break;
            case 3:
                _correctChoice = 3;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry1Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry2Name;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = wrongCountry3Name;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Plays the answer feedback. For a tap (0 to 3), the tapped button gets a punch and, after 0.4
    /// s, grows to 1.05 while the other three shrink to 0.95. A timeout passes -1 and skips the
    /// scaling. In both cases the correct answer's text turns green and the other three turn red
    /// over 0.7 s.
    /// </summary>
    void PlayTweeners(int userChoice)
    {
        if (userChoice >= 0)
        {
            if (userChoice == 0) // Enlarge the chosen button, shrink the others
            {
                // The scale tweens wait 0.4 s, the length of the punch, so the two animations do
                // not act on the transform at the same time.
                ChoiceButtons[0].transform.DOPunchScale(new Vector3(-.1f, -.1f, -0.1f), .4f, 7, 3f).SetEase(Ease.InQuad).SetLoops(0);

                // SetAutoKill(false) keeps these tweens alive after they finish, so ResetTweeners
                // can rewind them before the next question.
                _activeButtonTweeners[0] = ChoiceButtons[0].transform.DOScale(1.05f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[1] = ChoiceButtons[1].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[2] = ChoiceButtons[2].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[3] = ChoiceButtons[3].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            }
            if (userChoice == 1)
            {
                ChoiceButtons[1].transform.DOPunchScale(new Vector3(-.1f, -.1f, -0.1f), .4f, 7, 3f).SetEase(Ease.InQuad).SetLoops(0);

                _activeButtonTweeners[0] = ChoiceButtons[1].transform.DOScale(1.05f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[1] = ChoiceButtons[0].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[2] = ChoiceButtons[2].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[3] = ChoiceButtons[3].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            }
            if (userChoice == 2)
            {
                ChoiceButtons[2].transform.DOPunchScale(new Vector3(-.1f, -.1f, -0.1f), .4f, 7, 3f).SetEase(Ease.InQuad).SetLoops(0);

                _activeButtonTweeners[0] = ChoiceButtons[2].transform.DOScale(1.05f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[1] = ChoiceButtons[0].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[2] = ChoiceButtons[1].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[3] = ChoiceButtons[3].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            }
            if (userChoice == 3)
            {
                ChoiceButtons[3].transform.DOPunchScale(new Vector3(-.1f, -.1f, -0.1f), .4f, 7, 3f).SetEase(Ease.InQuad).SetLoops(0);

                _activeButtonTweeners[0] = ChoiceButtons[3].transform.DOScale(1.05f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[1] = ChoiceButtons[0].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[2] = ChoiceButtons[1].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[3] = ChoiceButtons[2].transform.DOScale(.95f, .2f).SetDelay(.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            }
        }

        // Highlight correct answer in green, the other answers in red
        if (_correctChoice == 0)
        {
            // Slot 4 always holds the correct button's green tween and slots 5 to 7 the red ones,
            // whichever index is correct.
            _activeButtonTweeners[4] = ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0f, 133f / 255f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[5] = ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[6] = ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[7] = ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);

        }
        else if (_correctChoice == 1)
        {
            _activeButtonTweeners[4] = ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0f, 133f / 255f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[5] = ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[6] = ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[7] = ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
        }
        else if (_correctChoice == 2)
        {
            _activeButtonTweeners[4] = ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0f, 133f / 255f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[5] = ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[6] = ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[7] = ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
        }
        else
        {
            // This branch covers _correctChoice 3 and any value other than 0, 1 or 2.
            _activeButtonTweeners[4] = ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0f, 133f / 255f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[5] = ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[6] = ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[7] = ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(195f / 255f, 0f, 0f), .7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
        }
    }

    /// <summary>
    /// Only interactable is turned off; the buttons stay visible, which keeps the result colours on
    /// screen during the countdown.
    /// </summary>
    void DeactivateButtons()
    {
        foreach (Button button in ChoiceButtons)
        {
            button.interactable = false;
        }

        RequestHintButton.interactable = false;
    }

    /// <summary>
    /// Also re-shows buttons that RemoveTwoWrongAnswers hid on a previous question, and makes the
    /// hint button interactable again.
    /// </summary>
    void ActivateButtons()
    {
        foreach (Button button in ChoiceButtons)
        {
            button.gameObject.SetActive(true);
            button.interactable = true;
        }

        RequestHintButton.interactable = true;
    }

    // Map quiz answer buttons to their corresponding answer methods
    void MapButtons()
    {
        // These listeners are added with AddListener each time this runs.
        ChoiceButtons[0].onClick.AddListener(SelectChoiceOne);
        ChoiceButtons[1].onClick.AddListener(SelectChoiceTwo);
        ChoiceButtons[2].onClick.AddListener(SelectChoiceThree);
        ChoiceButtons[3].onClick.AddListener(SelectChoiceFour);
        // The start button only matters on the first question; later questions start from
        // StartSecondRound without the start screen.
        StartButton.onClick.AddListener(PunchAndStartRound);

        // Check if player used hint in his turn
        if (GameManager.CurrentMultiplayerMatch.GetHintUsageStatus())
        {
            // Once the hint is used for this turn, its button and text are hidden, so no second
            // hint ad can be requested.
            RequestHintButton.gameObject.SetActive(false);
            RequestHintText.gameObject.SetActive(false);
        }
        else
        {
            // Earlier listeners are cleared first, so one tap requests one hint.
            RequestHintButton.onClick.RemoveAllListeners();
            RequestHintButton.onClick.AddListener(PunchAndRequestHint);
        }
        
    }

    /// <summary>
    /// Disabling the start button at once blocks a second tap from queuing a second StartRound
    /// during the 0.4 s punch; StartRound enables it again.
    /// </summary>
    void PunchAndStartRound()
    {
        StartButton.interactable = false;
        QuizAudioPlayer.Instance.PlayStartButtonSound();
        StartButton.transform.DOPunchScale(new Vector3(-.1f, -.1f, -0.1f), .4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete += StartRound;
    }

    void PunchAndRequestHint()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // The hint is only requested once the 0.4 s punch has finished, so the timers keep running
        // until then.
        RequestHintButton.transform.DOPunchScale(new Vector3(-.1f, -.1f, -0.1f), .4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete += RequestHint;
    }

    /// <summary>
    /// Pausing the fill tween keeps the timeout from firing while the ad is open; the colour tween
    /// pauses with it. _pausedForAd freezes the text countdown. All are undone in AfterSuccessfulAd
    /// and AfterFailedAd.
    /// </summary>
    void RequestHint()
    {
        RequestHintButton.interactable = false;
        _pausedForAd = true;
        _activeTimerTweener.Pause();
        _colorTweener.Pause();
        WaitingForAdGameObject.SetActive(true);

        AnalyticsHelper.UserRequestedMultiplayerJokerAd();

        // _adType must be Hint before ShowAd, which picks the rewarded placement from it, and
        // before the callbacks read it.
        _adType = MultiplayerAds.Hint;
        ShowAd();
    }

    /// <summary>
    /// Shows a rewarded video for a hint, otherwise a regular video ad
    /// </summary>
    void ShowAd()
    {
        // Example: a hint request shows the "rewardedVideo" placement, while the forced ad after a
        // turn shows "video". If no ad is ready, AfterFailedAd runs at once with the same _adType.
        if (_adType == MultiplayerAds.Hint)
        {
            if (Advertisement.IsReady())
            {
                // Music is paused for the ad; HandleShowResult resumes it for every result.
                QuizAudioPlayer.Instance.PauseBgm();
                // Show Ad:
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResult;
                Advertisement.Show("rewardedVideo", options);
            }
            else
            {
                AfterFailedAd();
            }
        }
        else
        {
            if (Advertisement.IsReady())
            {
                QuizAudioPlayer.Instance.PauseBgm();
                // Show Ad:
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResult;
                Advertisement.Show("video", options);
            }
            else
            {
                AfterFailedAd();
            }
        }
    }

    void ResumeBgm()
    {
        QuizAudioPlayer.Instance.ResumeBgm();
    }

    /// <summary>
    /// Unity Ads reports how the video ended. Only Finished counts as success; Skipped and Failed
    /// both take the AfterFailedAd path, so skipping a hint video gives no hint.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        QuizAudioPlayer.Instance.ResumeBgm();

        if (result == ShowResult.Finished)
        {
            AfterSuccessfulAd();
        }
        else if (result == ShowResult.Skipped)
        {
            AfterFailedAd();
        }
        else if (result == ShowResult.Failed)
        {
            AfterFailedAd();
        }
    }

    /// <summary>
    /// Picks two distinct wrong buttons by drawing 0 to 3 until a draw is allowed. The first loop
    /// rejects only _correctChoice; the second also rejects the first pick. Example with correct 2:
    /// draws 2 then 0 give first 0, then draws 0, 2, 3 give second 3, so buttons 0 and 3 are hidden
    /// and disabled.
    /// </summary>
    void RemoveTwoWrongAnswers()
    {
        int firstIncorrectChoice = -1;
        int secondIncorrectChoice = -1;
        while(firstIncorrectChoice == -1)
        {
            int rand = GameManager.RandomGenerator.Next(4);
            if(rand != _correctChoice)
            {
                firstIncorrectChoice = rand;
            }
        }
        while(secondIncorrectChoice == -1)
        {
            int rand = GameManager.RandomGenerator.Next(4);
            if(rand != _correctChoice && rand != firstIncorrectChoice)
            {
                secondIncorrectChoice = rand;
            }
        }
        // Hiding the objects is what removes the answers from view; ActivateButtons shows them
        // again for the next question.
        ChoiceButtons[firstIncorrectChoice].gameObject.SetActive(false);
        ChoiceButtons[secondIncorrectChoice].gameObject.SetActive(false);
        ChoiceButtons[firstIncorrectChoice].interactable = false;
        ChoiceButtons[secondIncorrectChoice].interactable = false;

    }

    /// <summary>
    /// These four handlers bind the buttons to indices 0 to 3 for HandleUserSelection; MapButtons
    /// attaches them.
    /// </summary>
    void SelectChoiceOne()
    {
        HandleUserSelection(0);
    }

    void SelectChoiceTwo()
    {
        HandleUserSelection(1);
    }

    void SelectChoiceThree()
    {
        HandleUserSelection(2);
    }

    void SelectChoiceFour()
    {
        HandleUserSelection(3);
    }

    void ResetTexts()
    {

    }
}
