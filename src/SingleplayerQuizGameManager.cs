/*
 * Runs a single-player flag quiz scene: a start screen, then timed four-choice questions that go
 * on until a wrong answer or a timeout, then a game-over screen with XP, highscore, coins and
 * ad-based extras. Start loads the ad counters, may force an ad, and prepares the first question
 * hidden behind the start screen. The Start button plays an intro and then starts the 15-second
 * timer. Each answer stops the timer, colors the choices and runs a four-second countdown
 * coroutine that leads to StartNextRound or to ShowGameOverScreen. Ad results come back through
 * AdCallback, and _currentAdType decides whether a result unlocks the Start button, continues the
 * game or doubles the coins.
 */
using DG.Tweening;
using GooglePlayGames;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Random = System.Random;

/// <summary>
/// Per-scene quiz controller wired to scene objects through its public fields. Game-wide values
/// such as coins, XP, highscores and the queue of prepared quiz rounds are read and written through
/// the static GameManager and its CurrentGameState, while round, timer and ad-counter state live in
/// the fields below.
/// </summary>
public class SingleplayerQuizGameManager : MonoBehaviour
{
    #region Unity Interface Element Variables   

    public GameObject StartScreenGameObject;
    public Button StartButton;

    public TextMeshProUGUI MyHighscoreText;
    public TextMeshProUGUI WorldHighscoreText;
    public SpriteRenderer BackgroundImage;
    /// <summary>
    /// The code indexes 0 to 3 directly and draws the correct slot with Next(4), so four buttons
    /// are expected. A button's index is the choice number passed to HandleUserSelection and
    /// compared with _correctChoice.
    /// </summary>
    public Button[] ChoiceButtons;
    public TextMeshProUGUI TimeLeftText;
    public Image TimeLeftFillbar;
    public TextMeshProUGUI CountdownText;

    public TextMeshProUGUI ScoreText;
    public TextMeshProUGUI AvailableCoinsText;
    public TextMeshProUGUI ResultText;
    public TextMeshProUGUI RemoveWrongAnswersText;
    public GameObject GameOverLogoGameObject;
    public GameObject NewHighscoreLogoGameObject;
    public GameObject GameOverScreen;
    public GameObject WaitingForAdGameObject;
    public Button ContinueButton;
    public Button QuitButton;
    public Button RestartButton;
    public Button RemoveWrongAnswersButton;
    public Button DoubleCoinButton;
    public GameObject ExperienceGameObject;
    public Image XpBarImage;
    public TextMeshProUGUI XpBarText;
    /// <summary>
    /// Full-screen fade shared by every phase change. It fades out after Start and after each new
    /// round is prepared, and fades in before the next round and before game over. After each
    /// fade-out it is deactivated and set back to opaque black, so the next From() fade-in has an
    /// opaque target to reach.
    /// </summary>
    public Image BlackOverlayImage;

    public FlagTextureSwitcher FlagTextureSwitcher;
    public SpriteRenderer BackgroundSpriteRenderer;

    #endregion

    #region Game State Variables

    /// <summary>
    /// Records which ad is pending, so AfterSuccessfulAd and AfterFailedAd know whether to unlock
    /// Start, continue the game or grant coins. It is set back to None once a result has been
    /// handled.
    /// </summary>
    public enum AdType { None, Forced, Continue, Coins }
    AdType _currentAdType;

    /// <summary>
    /// Base price of the remove-two-answers joker. The price charged is this value times (jokers
    /// already used this game + 1), so the first three uses cost 8, 16 and 24 coins.
    /// </summary>
    int _5050JokerCost = 8;

    QuizRound _currentQuizRound;
    /// <summary>
    /// Index of the button with the right name. The Prepare… methods draw it again for each
    /// question, and HandleUserSelection, PlayTweeners and RemoveTwoWrongAnswers read it.
    /// </summary>
    int _correctChoice;

    int _currentScore;
    int _highscore;

    /// <summary>
    /// Ad pacing counters. GetAdCountdown loads them from player prefs, PrepareQuizInterface and
    /// Start advance them, ResetAdCounter resets them after a finished or skipped ad, and
    /// ShowGameOverScreen writes them back.
    /// </summary>
    int _questionsSinceLastAd;
    int _gamesSinceLastAd;

    /// <summary>
    /// Each extra can be used once per scene; the flags hide its button at later game overs, such
    /// as the one after a continue.
    /// </summary>
    bool _continueUsed = false;
    bool _doubleCoinsUsed = false;
    bool _fetchingForImmediateDisplay = false;

    int _jokersUsedThisGame = 0;

    /// <summary>
    /// Set by CalculateAndAwardExperience and read by ShowGameOverScreen and DisplayExperienceGain
    /// to choose and shape the XP bar animation.
    /// </summary>
    bool _leveledUp;
    bool _experienceGained;

    /// <summary>
    /// XP baseline captured before the award (in ResetQuiz and LetUserContinue), so the bar can
    /// animate from the old fill to the new one.
    /// </summary>
    int _initialLevelupCost;
    int _startXp;
    int _endXp;

    /// <summary>
    /// Coins gained from correct answers since Start. A continue does not reset it, and
    /// GrantDoubleCoins adds this amount a second time.
    /// </summary>
    int _totalCoinsEarned = 0;

    int _currentRound;

    /// <summary>
    /// Handles to the running timer tweens and tick coroutine, kept so HandleUserSelection can stop
    /// all three as soon as an answer is given.
    /// </summary>
    Tweener _activeTimerTweener;
    Tweener _colorTweener;
    CoroutineHandle _timerRoutine;

    /// <summary>
    /// Seconds shown by RunTimer; ResetTimer sets it back to 15 for each question.
    /// </summary>
    int _timeLeft = 15;
    #endregion

    #region Unity Initialization Methods

    /// <summary>
    /// Scene entry. It sets up counters and the fade, may start a forced ad, and prepares the first
    /// question. The timer only starts later, through the Start button.
    /// </summary>
    private void Start()
    {
        // The background stays hidden until StartGame, so only the start screen is visible at
        // first.
        BackgroundSpriteRenderer.gameObject.SetActive(false);

        _currentAdType = AdType.None;
        _jokersUsedThisGame = 0;
        _currentRound = 1;
        _totalCoinsEarned = 0;
        GameManager.CurrentGameLocation = GameManager.CurrentLocation.SinglePlayerGame;
        // GetAdCountdown has to run before CheckForForcedAd, because the check reads the counters
        // loaded here. _gamesSinceLastAd is only incremented at the end of Start, so the check
        // sees the count from before this game.
        GetAdCountdown();
        CheckForForcedAd();
        SetHighscores();

        // The tween is set up before the overlay is activated. Its completion hides the overlay
        // and restores full black for the From() fades used later.
        BlackOverlayImage.DOFade(0f, 0.3f).SetEase(Ease.Linear).onComplete = delegate {
            BlackOverlayImage.gameObject.SetActive(false);
            BlackOverlayImage.color = Color.black;
        };

        BlackOverlayImage.gameObject.SetActive(true);

        StartScreenGameObject.SetActive(true);
        // The welcome announcement plays once per GameManager lifetime, not once per scene load.
        if (!GameManager.FirstGameSoundPlayed)
        {
            QuizAudioPlayer.Instance.PlayWelcomeAnnounce();
            GameManager.FirstGameSoundPlayed = true;
        }

        // The first question is filled in here while the start screen covers it, so the intro can
        // animate real labels.
        ResetQuiz();
        _gamesSinceLastAd++;
    }

    /// <summary>
    /// The world score text is only written when GameManager has loaded it; otherwise it keeps its
    /// scene text. The local highscore is also stored in _highscore for the game-over comparison.
    /// </summary>
    private void SetHighscores()
    {
        if (GameManager.WorldHighscoreLoaded)
        {
            WorldHighscoreText.text = $"\uf0ac {I2.Loc.ScriptLocalization.World_score}\n{GameManager.WorldHighscore}";
        }
        _highscore = GameManager.CurrentGameState.GetHighscore();
        MyHighscoreText.text = $"{I2.Loc.ScriptLocalization.Local_Score}\ue8d3\n{_highscore}";
    }

    /// <summary>
    /// Both tweens run 15 seconds, matching RunTimer's 15-to-0 count. The bar runs from its current
    /// fill (1 after ResetTimer) to 0, and its color shifts from the reset color to red. Reaching
    /// the end is the timeout path.
    /// </summary>
    private void StartTimerTween()
    {
        _activeTimerTweener = TimeLeftFillbar.DOFillAmount(0, 15f).SetEase(Ease.Linear).SetLoops(0);
        _colorTweener = TimeLeftFillbar.DOColor(Color.red, 15f).SetEase(Ease.Linear).SetLoops(0);
        _activeTimerTweener.onComplete = delegate {
            DeactivateButtons();
            // -1 colors the right and wrong labels without the pressed-button scale animation. A
            // timeout goes straight to the game-over countdown, skipping HandleWrongAnswer and its
            // zero-score achievement.
            PlayTweeners(-1);
            Timing.RunCoroutine(CountdownToGameover().CancelWith(gameObject));
        };
    }

    /// <summary>
    /// Shows the seconds once per second: 15 appears at once, then 14 after one second, down to 0
    /// after 15 seconds, and the loop ends one second later. HandleUserSelection kills it early
    /// when an answer is given.
    /// </summary>
    IEnumerator<float> RunTimer()
    {
        while (_timeLeft >= 0)
        {
            // Beeps for the values 5, 4, 3, 2, 1 and 0, six beeps in all.
            if (_timeLeft <= 5)
            {
                QuizAudioPlayer.Instance.PlayTimerSound();
            }

            TimeLeftText.text = _timeLeft + "s";
            _timeLeft--;

            yield return Timing.WaitForSeconds(1);

        }

    }
    #endregion

    #region Quiz Logic Methods

    /// <summary>
    /// Starts a fresh game state: the score and per-game flags are cleared, the XP baseline and
    /// highscore are read from the saved game state, and the first round is taken from
    /// GameManager's prepared queue.
    /// </summary>
    private void ResetQuiz()
    {
        _currentScore = 0;
        _continueUsed = false;
        _leveledUp = false;
        _experienceGained = false;
        _startXp = GameManager.CurrentGameState.GetCurrentXp();
        _endXp = 0;
        _initialLevelupCost = GameManager.CurrentGameState.GetLevelupCost();
        _highscore = GameManager.CurrentGameState.GetHighscore();

        // The round is taken before PrepareQuizInterface, which reads _currentQuizRound. Refilling
        // the queue happens last, after the round has been removed from it.
        _currentQuizRound = GameManager.GetQuizRound();

        PrepareQuizInterface();
        // Listeners are added, not replaced, so this must run only once per instance, or each
        // click would be handled twice. Its only caller here is Start, through ResetQuiz.
        MapButtons();
        GameManager.RefillPreparedQuizRounds();
    }

    /// <summary>
    /// Decides whether a forced ad plays before this game. Example: RoundsWithoutAd 5 with an ad
    /// ready locks Start and shows the ad; RoundsWithoutAd 2 with 22 questions and 3 games since
    /// the last ad also forces one; RoundsWithoutAd 2 with 10 questions only raises RoundsWithoutAd
    /// to 3.
    /// </summary>
    private void CheckForForcedAd()
    {
        // When the limit is reached but no ad is ready, nothing changes, not even the counter, so
        // the next Start checks again.
        if (GameManager.RoundsWithoutAd >= 5)
        {
            if (Advertisement.IsReady())
            {
                // The Start button stays locked while the forced ad plays. AfterSuccessfulAd or
                // AfterFailedAd unlocks it again.
                StartButton.interactable = false;
                AnalyticsHelper.UserRequestedSingleplayerForcedAd();
                _currentAdType = AdType.Forced;
                ShowAd();

            }
        }
        else if (_questionsSinceLastAd >= 20 && _gamesSinceLastAd >= 3)
        {
            if (Advertisement.IsReady())
            {
                StartButton.interactable = false;
                _currentAdType = AdType.Forced;
                ShowAd();
            }
        }
        else
        {
            // RoundsWithoutAd only grows in this branch, so it counts games that had no forced-ad
            // check due.
            GameManager.RoundsWithoutAd++;
        }
    }

    /// <summary>
    /// Shows the waiting indicator and plays the ad that matches _currentAdType. The result arrives
    /// later through AdCallback.
    /// </summary>
    private void ShowAd()
    {
        WaitingForAdGameObject.SetActive(true);
        // Forced ads use the "video" placement; Continue and Coins use "rewardedVideo".
        if (_currentAdType == AdType.Forced)
        {
            if (Advertisement.IsReady())
            {
                QuizAudioPlayer.Instance.PauseBgm();
                ShowOptions options = new ShowOptions { resultCallback = AdCallback };
                Advertisement.Show("video", options);
            }
            else
            {
                // The Start button was locked by CheckForForcedAd, so it is unlocked again when
                // the ad cannot play.
                StartButton.interactable = true;
                WaitingForAdGameObject.SetActive(false);
            }
        }
        else
        {
            if (Advertisement.IsReady())
            {
                QuizAudioPlayer.Instance.PauseBgm();
                ShowOptions options = new ShowOptions { resultCallback = AdCallback };
                Advertisement.Show("rewardedVideo", options);
            }
            else
            {
                // A rewarded ad that is not ready shows the error prefab under the object tagged
                // UIContainer. _currentAdType keeps its value on this path.
                var go = Instantiate(Resources.Load("Prefabs/ErrorPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                if (go != null) go.GetComponent<ErrorScreenHandler>().SetupErrorScreen(I2.Loc.ScriptLocalization.Connection_error_title, I2.Loc.ScriptLocalization.Ad_error);
                WaitingForAdGameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Music paused in ShowAd is resumed for every result. Finished gives the reward; Skipped
    /// resets the pacing counters but takes the failure path, so it gives no reward; Failed leaves
    /// the counters as they were.
    /// </summary>
    void AdCallback(ShowResult result)
    {
        QuizAudioPlayer.Instance.ResumeBgm();
        if (result == ShowResult.Finished)
        {
            ResetAdCounter();
            AfterSuccessfulAd();
        }
        else if (result == ShowResult.Skipped)
        {
            ResetAdCounter();
            AfterFailedAd();
        }
        else if (result == ShowResult.Failed)
        {
            // The counters are not reset here, so a forced ad stays due and is tried again at the
            // next Start.
            AfterFailedAd();
        }
    }

    /// <summary>
    /// Counters restart at 1 rather than 0 for RoundsWithoutAd and _gamesSinceLastAd; saving right
    /// away keeps them if the app closes before game over.
    /// </summary>
    void ResetAdCounter()
    {
        GameManager.RoundsWithoutAd = 1;
        _questionsSinceLastAd = 0;
        _gamesSinceLastAd = 1;
        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// Runs the reward for the pending ad type and then clears it. The Forced case only unlocks
    /// Start, because the game has not begun yet.
    /// </summary>
    void AfterSuccessfulAd()
    {
        GameManager.RoundsWithoutAd = 1;
        _questionsSinceLastAd = 0;
        _gamesSinceLastAd = 1;
        ZPlayerPrefs.Save();
        switch (_currentAdType)
        {
            case AdType.Continue:
                LetUserContinue();
                break;
            case AdType.Coins:
                GrantDoubleCoins();
                break;
            case AdType.Forced:
                AnalyticsHelper.UserWatchedSingleplayerForcedAd();
                StartButton.interactable = true;
                break;

            default:
                break;
        }
        WaitingForAdGameObject.SetActive(false);
        _currentAdType = AdType.None;
    }

    /// <summary>
    /// Failed or skipped rewarded ads show a connection error screen and give nothing; a failed
    /// forced ad just unlocks Start, so the player is not blocked.
    /// </summary>
    void AfterFailedAd()
    {
        switch (_currentAdType)
        {
            case AdType.Continue:
                var go = Instantiate(Resources.Load("Prefabs/ErrorPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                if (go != null) go.GetComponent<ErrorScreenHandler>().SetupErrorScreen(I2.Loc.ScriptLocalization.Connection_error_title, I2.Loc.ScriptLocalization.Ad_error);
                break;
            case AdType.Coins:
                var go2 = Instantiate(Resources.Load("Prefabs/ErrorPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
                if (go2 != null) go2.GetComponent<ErrorScreenHandler>().SetupErrorScreen(I2.Loc.ScriptLocalization.Connection_error_title, I2.Loc.ScriptLocalization.Ad_error);
                break;
            case AdType.Forced:
                StartButton.interactable = true;
                break;
            default:
                break;
        }
        WaitingForAdGameObject.SetActive(false);
        _currentAdType = AdType.None;
    }

    /// <summary>
    /// Sets up the screen for _currentQuizRound: texts, timer visuals, reset answer animations,
    /// visible buttons, shuffled labels and the flag image. It does not start the timer; callers do
    /// that after their fade.
    /// </summary>
    void PrepareQuizInterface()
    {
        // Every question counts toward ad pacing, including the one prepared in ResetQuiz before
        // the Start button is pressed.
        _questionsSinceLastAd++;
        ResetTexts();
        ResetTimer();
        ResetTweeners();
        // Buttons hidden by the joker are shown again first, so their labels can be found and
        // filled.
        ActivateButtons();

        // An unlisted QuestionType takes the default branch, which leaves the previous labels and
        // _correctChoice unchanged.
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
            default:
                break;
        }

        FlagTextureSwitcher.SetFlag(_currentQuizRound.ActiveFlag.ImageFileName);
    }

    /// <summary>
    /// Loads the two ad pacing counters from player prefs; a key that does not exist yet counts as
    /// 0.
    /// </summary>
    void GetAdCountdown()
    {
        if (!PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.GamesSinceLastAd))
        {
            _gamesSinceLastAd = 0;
        }
        else
        {
            _gamesSinceLastAd = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.GamesSinceLastAd);
        }

        if (!PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.QuestionsSinceLastAd))
        {
            _questionsSinceLastAd = 0;
        }
        else
        {
            _questionsSinceLastAd = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.QuestionsSinceLastAd);
        }
    }

    /// <summary>
    /// Puts the timer visuals back to a full bar in the starting color. StartTimerTween later
    /// tweens from these values.
    /// </summary>
    private void ResetTimer()
    {
        _timeLeft = 15;
        TimeLeftText.text = _timeLeft + "s";
        TimeLeftFillbar.fillAmount = 1;
        TimeLeftFillbar.color = new Color(0.298f, 0.721f, 0.403f);
    }

    /// <summary>
    /// Common path for the four choice buttons. The choice index is compared with _correctChoice
    /// after the feedback animation has started.
    /// </summary>
    void HandleUserSelection(int choice)
    {
        QuizAudioPlayer.Instance.PlayMenuButtonSound();
        DeactivateButtons();
        // Buttons are disabled first, so a second tap cannot answer the same question twice.
        PlayTweeners(choice);

        // Killing the tweens stops the timeout completion from also starting a game-over
        // countdown, and killing the coroutine freezes the seconds text.
        _colorTweener.Kill();
        _activeTimerTweener.Kill();
        Timing.KillCoroutines(_timerRoutine);

        if (_correctChoice == choice)
        {
            HandleCorrectAnswer();
        }
        else
        {
            HandleWrongAnswer();
        }
    }

    /// <summary>
    /// Only a wrong answer with score 0 gives the FlagPas achievement: through Google Play when
    /// signed in, otherwise as a local popup if not already unlocked. Either way the game-over
    /// countdown follows.
    /// </summary>
    void HandleWrongAnswer()
    {
        if (_currentScore == 0)
        {
            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.FlagPas);
            }
            else if (PopupManager.Instance != null && !GameManager.CurrentGameState.IsLocalAchievementUnlocked(GooglePlayController.Achievements.FlagPas))
            {
                PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.FlagPas);
            }

        }
        Timing.RunCoroutine(CountdownToGameover().CancelWith(gameObject));
    }

    /// <summary>
    /// Counts 4, 3, 2, 1 at one-second steps but only shows and beeps on 3, 2 and 1, each number
    /// shrinking from full size over 0.8 s. After four seconds the overlay fades in and
    /// ShowGameOverScreen runs.
    /// </summary>
    IEnumerator<float> CountdownToGameover()
    {
        int timer = 4;
        while (timer > 0)
        {
            if (timer <= 3)
            {
                QuizAudioPlayer.Instance.PlayTimerSound();
                CountdownText.text = timer.ToString();

                CountdownText.transform.localScale = new Vector3(1, 1, 1);
                CountdownText.gameObject.SetActive(true);

                CountdownText.transform.DOScale(0f, 0.8f).SetEase(Ease.OutQuad).SetLoops(0);
            }

            timer--;

            yield return Timing.WaitForSeconds(1);
        }

        // From() animates alpha from 0 up to the overlay's current opaque black in 0.5 s, so the
        // screen darkens before the game-over panel appears.
        BlackOverlayImage.DOFade(0f, 0.5f).From().SetEase(Ease.Linear).onComplete = ShowGameOverScreen;
        BlackOverlayImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds a point, checks score achievements, pays one coin and schedules the next round through
    /// the same four-second countdown used for game over.
    /// </summary>
    void HandleCorrectAnswer()
    {
        _currentScore++;

        // The score label is changed in the completion of the scale-up, so the new number appears
        // at the peak of the pop.
        ScoreText.transform.DOScale(1.35f, 0.25f).SetEase(Ease.OutQuad).onComplete = delegate
        {
            ScoreText.text = $"\ue8d3 {_currentScore}";
            ScoreText.transform.DOScale(1f, 0.25f).SetEase(Ease.InQuad);
        };

        // With Google Play, achievements are only checked once the score passes the stored
        // achievement level; otherwise local achievement popups are checked.
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            if (_currentScore > GooglePlayController.CurrentScoreAchievementLevel)
            {
                CheckForGoogleScoreAchievement();
            }
        }
        else
        {
            CheckForLocalAchievement();
        }

        // Tested before adding the coin. Example: at 99 coins the label pops and shows 100; at 100
        // or more there is no pop here, and the label catches up in ResetTexts when the next
        // question is prepared.
        bool coinAnimationAlreadyActive = (GameManager.AvailableCoins >= 100);
        GameManager.AddCoins(1);
        _totalCoinsEarned++;

        if (!coinAnimationAlreadyActive)
        {
            AvailableCoinsText.transform.DOScale(1.35f, 0.25f).SetEase(Ease.OutQuad).SetDelay(0.25f).onComplete = delegate
            {
                AvailableCoinsText.text = GameManager.AvailableCoins + " <sprite=0>";
                AvailableCoinsText.transform.DOScale(1f, 0.25f).SetEase(Ease.InQuad);
            };
        }

        Timing.RunCoroutine(CountdownToNextRound().CancelWith(gameObject));
    }

    /// <summary>
    /// Same four-second 3-2-1 countdown as CountdownToGameover, but the overlay fades in over 0.25
    /// s and ends in StartNextRound, which swaps the question under the dark screen.
    /// </summary>
    IEnumerator<float> CountdownToNextRound()
    {
        int timer = 4;
        while (timer > 0)
        {
            if (timer <= 3)
            {
                QuizAudioPlayer.Instance.PlayTimerSound();
                CountdownText.text = timer.ToString();

                CountdownText.transform.localScale = new Vector3(1, 1, 1);
                CountdownText.gameObject.SetActive(true);

                CountdownText.transform.DOScale(0f, 0.8f).SetEase(Ease.OutQuad).SetLoops(0);
            }

            timer--;

            yield return Timing.WaitForSeconds(1);
        }

        BlackOverlayImage.DOFade(0f, 0.25f).From().SetEase(Ease.Linear).onComplete = StartNextRound;
        BlackOverlayImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Answer feedback. Slots 0–3 hold scale tweens (slot 0 grows the pressed button to 1.05, the
    /// others shrink to 0.95 after a 0.4 s punch), and slots 4–7 hold label color tweens (slot 4
    /// turns the right answer green, the others red). The slot order depends on which buttons were
    /// involved, not on button index.
    /// </summary>
    void PlayTweeners(int userChoice)
    {
        // A negative choice (timeout) skips the pressed-button animation, so slots 0–3 keep
        // whatever tweens they already held.
        if (userChoice >= 0)
        {
            if (userChoice == 0)
            {
                ChoiceButtons[0].transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 3f).SetEase(Ease.InQuad).SetLoops(0);

                _activeButtonTweeners[0] = ChoiceButtons[0].transform.DOScale(1.05f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[1] = ChoiceButtons[1].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[2] = ChoiceButtons[2].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[3] = ChoiceButtons[3].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            }
            else if (userChoice == 1)
            {
                ChoiceButtons[1].transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 3f).SetEase(Ease.InQuad).SetLoops(0);

                _activeButtonTweeners[0] = ChoiceButtons[1].transform.DOScale(1.05f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[1] = ChoiceButtons[0].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[2] = ChoiceButtons[2].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[3] = ChoiceButtons[3].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            }
            else if (userChoice == 2)
            {
                ChoiceButtons[2].transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 3f).SetEase(Ease.InQuad).SetLoops(0);

                _activeButtonTweeners[0] = ChoiceButtons[2].transform.DOScale(1.05f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[1] = ChoiceButtons[0].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[2] = ChoiceButtons[1].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[3] = ChoiceButtons[3].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            }
            else
            {
                ChoiceButtons[3].transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 3f).SetEase(Ease.InQuad).SetLoops(0);

                _activeButtonTweeners[0] = ChoiceButtons[3].transform.DOScale(1.05f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[1] = ChoiceButtons[0].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[2] = ChoiceButtons[1].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
                _activeButtonTweeners[3] = ChoiceButtons[2].transform.DOScale(0.95f, 0.2f).SetDelay(0.4f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            }
        }

        // The colors always reveal the right answer, whether or not the player picked it.
        if (_correctChoice == 0)
        {
            _activeButtonTweeners[4] = ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0f, 0.521f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[5] = ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[6] = ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[7] = ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
        }
        else if (_correctChoice == 1)
        {
            _activeButtonTweeners[4] = ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0f, 0.521f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[5] = ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[6] = ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[7] = ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
        }
        else if (_correctChoice == 2)
        {
            _activeButtonTweeners[4] = ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0f, 0.521f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[5] = ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[6] = ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[7] = ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
        }
        else
        {
            _activeButtonTweeners[4] = ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0f, 0.521f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[5] = ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[6] = ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
            _activeButtonTweeners[7] = ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOColor(new Color(0.764f, 0f, 0f), 0.7f).SetEase(Ease.Linear).SetLoops(0).SetAutoKill(false);
        }
    }

    /// <summary>
    /// Fixed eight slots filled by PlayTweeners. AutoKill is turned off on every tween stored here,
    /// so each one survives completion and ResetTweeners can rewind it to restore scale and color.
    /// </summary>
    Tweener[] _activeButtonTweeners = new Tweener[8];

    /// <summary>
    /// Rewinds every stored answer tween, putting the buttons back to their pre-answer scale and
    /// label color before the next question is shown.
    /// </summary>
    private void ResetTweeners()
    {
        foreach (Tweener item in _activeButtonTweeners)
        {
            item.Rewind();
        }
    }
    /// <summary>
    /// Shows a local popup when the score hits exactly 1, 5, 10, 20 or 30 and that achievement is
    /// not unlocked yet. Nothing happens without a PopupManager.
    /// </summary>
    private void CheckForLocalAchievement()
    {

        if (PopupManager.Instance == null) return;

        if (_currentScore == 1)
        {
            if (!GameManager.CurrentGameState.IsLocalAchievementUnlocked(GooglePlayController.Achievements.NewFlagger))
            {
                PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.NewFlagger);
            }
        }

        if (_currentScore == 5)
        {
            if (!GameManager.CurrentGameState.IsLocalAchievementUnlocked(GooglePlayController.Achievements.Flagged))
            {
                PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.Flagged);
            }
        }

        if (_currentScore == 10)
        {
            if (!GameManager.CurrentGameState.IsLocalAchievementUnlocked(GooglePlayController.Achievements.FlagTastic))
            {
                PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.FlagTastic);
            }
        }

        if (_currentScore == 20)
        {
            if (!GameManager.CurrentGameState.IsLocalAchievementUnlocked(GooglePlayController.Achievements.FlagOLiscious))
            {
                PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.FlagOLiscious);
            }
        }

        if (_currentScore == 30)
        {
            if (!GameManager.CurrentGameState.IsLocalAchievementUnlocked(GooglePlayController.Achievements.FlagGasmic))
            {
                PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.FlagGasmic);
            }
        }

    }

    /// <summary>
    /// Unlocks Google Play score achievements. It is only called when the score exceeds
    /// CurrentScoreAchievementLevel, so each threshold needs an exact score match above the stored
    /// level.
    /// </summary>
    private void CheckForGoogleScoreAchievement()
    {
        if (GooglePlayController.Instance == null) return;

        int currentAchievementLevel = GooglePlayController.CurrentScoreAchievementLevel;

        // At level 0 the first achievement is unlocked on any qualifying correct answer, not only
        // at score 1.
        if (currentAchievementLevel == 0)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.NewFlagger);
        }
        if (_currentScore == 5 && _currentScore > currentAchievementLevel)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.Flagged);
        }
        if (_currentScore == 10 && _currentScore > currentAchievementLevel)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.FlagTastic);
        }
        if (_currentScore == 20 && _currentScore > currentAchievementLevel)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.FlagOLiscious);
        }
        if (_currentScore == 30 && _currentScore > currentAchievementLevel)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.FlagGasmic);
        }
    }

    /// <summary>
    /// Moves to a new question while the overlay is dark, then fades out. Reached from
    /// CountdownToNextRound and from LetUserContinue.
    /// </summary>
    void StartNextRound()
    {
        // Get and assign new question
        _currentQuizRound = GameManager.GetQuizRound();

        _currentRound++;

        // Start Tweeners, Reset Texts, Assign new flag.
        PrepareQuizInterface();

        // Remove Black Overlay and start timer, then refill prepared rounds.
        BlackOverlayImage.DOFade(0f, 0.25f).SetEase(Ease.Linear).onComplete = delegate {
            BlackOverlayImage.gameObject.SetActive(false);
            BlackOverlayImage.color = Color.black;

            // The timer starts only after the fade-out, so the player gets the full 15 seconds
            // with the question visible.
            _timerRoutine = Timing.RunCoroutine(RunTimer().CancelWith(gameObject));

            StartTimerTween();

            // Refilling the prepared rounds runs after the new round has been taken and shown.
            GameManager.RefillPreparedQuizRounds();
        };
    }

    /// <summary>
    /// Records the result, awards XP, updates and may upload the highscore, saves counters and
    /// state, then shows either the XP panel or the plain game-over panel.
    /// </summary>
    void ShowGameOverScreen()
    {
        QuizAudioPlayer.Instance.PlayShutdownAnnounce();

        BlackOverlayImage.DOFade(0f, 0.2f).SetEase(Ease.Linear).onComplete = delegate {
            BlackOverlayImage.gameObject.SetActive(false);
            BlackOverlayImage.color = Color.black;
        };

        // A score above zero counts as a win and earns XP, and offers continue or double coins
        // unless they were already used. A zero score counts as a fail with neither extra.
        if (_currentScore > 0)
        {
            GameManager.CurrentGameState.AddNewWin();
            CalculateAndAwardExperience();
            ContinueButton.gameObject.SetActive(!_continueUsed);
            DoubleCoinButton.gameObject.SetActive(!_doubleCoinsUsed);
        }
        else
        {
            GameManager.CurrentGameState.AddNewFail();
            ContinueButton.gameObject.SetActive(false);
            DoubleCoinButton.gameObject.SetActive(false);
        }

        // Compares with _highscore, read in ResetQuiz, to choose between the new-highscore logo
        // and the game-over logo.
        if (_currentScore > _highscore)
        {
            NewHighscoreLogoGameObject.SetActive(true);
            GameOverLogoGameObject.SetActive(false);
        }
        else
        {
            NewHighscoreLogoGameObject.SetActive(false);
            GameOverLogoGameObject.SetActive(true);
            GameManager.CurrentGameLocation = GameManager.CurrentLocation.SinglePlayerGame;
        }

        // The saved game state decides whether the score is a new record; uploading also needs a
        // GameSparks session and the player not having chosen to stay offline.
        bool newHighscoreSet = GameManager.CurrentGameState.SetHighscore(_currentScore);
        if (newHighscoreSet)
        {
            // Upload new highscore.
            if (GameSparks.Core.GS.Authenticated && !PlayerPrefsManager.UserWantsToStayOffline())
            {
                // Without a chosen username, the username prompt prefab is shown instead of
                // uploading.
                if (!GSAuthentication.UserSelectedUsername)
                {
                    var go = Instantiate(Resources.Load("Prefabs/SetUsernamePrefab", typeof(GameObject)), GameObject.FindWithTag("UIContainer").transform) as GameObject;
                }
                else
                {
                    GameManager.CurrentGameState.UploadHighScore();
                }
            }
        }


        ResultText.text = $"\ue8d3 {I2.Loc.ScriptLocalization.Your_score} {_currentScore}\n<sprite=0>      {I2.Loc.ScriptLocalization.Gold_earned} {_currentScore}";

        // The ad counters are written to player prefs only here, so progress from a scene left
        // before game over is not kept.
        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.QuestionsSinceLastAd, _questionsSinceLastAd);
        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.GamesSinceLastAd, _gamesSinceLastAd);
        ZPlayerPrefs.Save();
        GameManager.CurrentGameState.Save();

        // The XP panel is only shown when CalculateAndAwardExperience awarded something; otherwise
        // the plain panel opens at once.
        if (_experienceGained)
        {
            Timing.RunCoroutine(DisplayExperienceGain().CancelWith(gameObject));
        }
        else
        {
            ExperienceGameObject.SetActive(false);
            GameOverScreen.SetActive(true);
        }

    }

    /// <summary>
    /// Fills the XP bar from the old share of the level to the new one. Example: _startXp 4 of cost
    /// 10 gives start fill 0.4; _endXp 7 of cost 10 gives target 0.7. The label shows end XP, the
    /// new cost and the amount awarded.
    /// </summary>
    IEnumerator<float> DisplayExperienceGain()
    {
        int levelupCost = GameManager.CurrentGameState.GetLevelupCost();

        // 1 - (cost - xp) / cost simplifies to xp / cost; the cast keeps the division from being
        // an integer one.
        float startFillAmount = 1 - ((float)(_initialLevelupCost - _startXp) / _initialLevelupCost);
        float targetFillAmount = 1 - ((float)(levelupCost - _endXp) / levelupCost);

        XpBarImage.fillAmount = startFillAmount;
        XpBarText.text = _endXp + " / " + levelupCost + " XP (+" + _xpAwarded + ")";

        ExperienceGameObject.SetActive(true);
        GameOverScreen.SetActive(true);

        yield return Timing.WaitForSeconds(0.3f);

        // After a short pause the bar animates, wrapping through full when a level was gained.
        if (_leveledUp)
        {
            TweenWithLevelup(targetFillAmount);
        }
        else
        {
            TweenWithoutLevelup(targetFillAmount);
        }
    }

    /// <summary>
    /// Fills to 1 in 0.5 s, empties, then fills to the new level's share in another 0.5 s, taking 1
    /// s in all like TweenWithoutLevelup.
    /// </summary>
    void TweenWithLevelup(float targetValue)
    {
        XpBarImage.DOFillAmount(1f, 0.5f).SetEase(Ease.Linear).SetLoops(0).onComplete = delegate () {
            XpBarImage.fillAmount = 0f;
            XpBarImage.DOFillAmount(targetValue, 0.5f).SetEase(Ease.Linear).SetLoops(0);
        };
    }

    void TweenWithoutLevelup(float targetValue)
    {
        XpBarImage.DOFillAmount(targetValue, 1f).SetEase(Ease.Linear).SetLoops(0);
    }

    int _xpAwarded;

    /// <summary>
    /// XP by score: 1–4 gives 2, 5–9 gives 3, 10–24 gives 4, 25 or more gives 5. The saved game
    /// state reports whether a level was gained, and _endXp is read after the award.
    /// </summary>
    void CalculateAndAwardExperience()
    {
        if (_currentScore == 0)
        {
            _experienceGained = false;
        }
        else if (_currentScore < 5)
        {
            _xpAwarded = 2;
            _leveledUp = GameManager.CurrentGameState.IncreaseXpAndCheckLevelup(_xpAwarded);
            _endXp = GameManager.CurrentGameState.GetCurrentXp();
            _experienceGained = true;
        }
        else if (_currentScore < 10)
        {
            _xpAwarded = 3;
            _leveledUp = GameManager.CurrentGameState.IncreaseXpAndCheckLevelup(_xpAwarded);
            _endXp = GameManager.CurrentGameState.GetCurrentXp();
            _experienceGained = true;
        }
        else if (_currentScore < 25)
        {
            _xpAwarded = 4;
            _leveledUp = GameManager.CurrentGameState.IncreaseXpAndCheckLevelup(_xpAwarded);
            _endXp = GameManager.CurrentGameState.GetCurrentXp();
            _experienceGained = true;
        }
        else
        {
            _xpAwarded = 5;
            _leveledUp = GameManager.CurrentGameState.IncreaseXpAndCheckLevelup(_xpAwarded);
            _endXp = GameManager.CurrentGameState.GetCurrentXp();
            _experienceGained = true;
        }
    }

    /// <summary>
    /// Marks the pending ad as Coins so a finished ad ends in GrantDoubleCoins.
    /// </summary>
    void PlayDoubleCoinAd()
    {
        AnalyticsHelper.UserRequestedDoubleCoinAd();

        _currentAdType = AdType.Coins;
        ShowAd();
    }

    /// <summary>
    /// Adds _totalCoinsEarned again, doubling the coins won from answers since Start, updates the
    /// labels and hides the button so it can be used only once.
    /// </summary>
    void GrantDoubleCoins()
    {
        AnalyticsHelper.UserWatchedDoubleCoinAd();

        GameManager.CurrentGameState.UserUsedDoubleCoins();
        GameManager.AddCoins(_totalCoinsEarned);
        AvailableCoinsText.text = GameManager.AvailableCoins + " <sprite=0>";
        ResultText.text = $"\ue8d3 {I2.Loc.ScriptLocalization.Your_score} {_currentScore}\n<sprite=0> {I2.Loc.ScriptLocalization.Gold_earned} {_currentScore * 2}";
        DoubleCoinButton.gameObject.SetActive(false);
        _doubleCoinsUsed = true;
    }

    /// <summary>
    /// Hides two random wrong answers if the player can pay the rising price.
    /// </summary>
    void RemoveTwoWrongAnswers()
    {
        // Disabled first, so only one joker can be used per question; ActivateButtons enables it
        // again for the next question if it is affordable.
        RemoveWrongAnswersButton.interactable = false;

        // Example: with one joker already used, the price is 8 * 2 = 16 coins; with fewer coins,
        // nothing happens apart from the disabled button.
        int cost = _5050JokerCost * (_jokersUsedThisGame + 1);

        if (GameManager.AvailableCoins >= cost)
        {
            AnalyticsHelper.UserUsedSingleplayerJoker();

            GameManager.SpendCoins(cost);
            _jokersUsedThisGame++;

            AvailableCoinsText.text = GameManager.AvailableCoins + " <sprite=0>";

            // Random draws from 0–3 are retried until they hit a wrong answer. Three of four
            // values qualify for the first pick and two for the second, so both loops end.
            int firstIncorrectChoice = -1;
            while (firstIncorrectChoice == -1)
            {
                int random = GameManager.RandomGenerator.Next(4);
                if (random != _correctChoice)
                {
                    firstIncorrectChoice = random;
                }
            }

            int secondIncorrectChoice = -1;
            while (secondIncorrectChoice == -1)
            {
                int random = GameManager.RandomGenerator.Next(4);
                if (random != _correctChoice && random != firstIncorrectChoice)
                {
                    secondIncorrectChoice = random;
                }
            }

            // The two buttons are hidden and made non-interactable; ActivateButtons shows them
            // again when the next question is prepared.
            ChoiceButtons[firstIncorrectChoice].gameObject.SetActive(false);
            ChoiceButtons[secondIncorrectChoice].gameObject.SetActive(false);

            ChoiceButtons[firstIncorrectChoice].interactable = false;
            ChoiceButtons[secondIncorrectChoice].interactable = false;
        }
    }

    /// <summary>
    /// Marks the pending ad as Continue so a finished ad ends in LetUserContinue.
    /// </summary>
    void RequestContinue()
    {
        AnalyticsHelper.UserRequestedContinueAd();

        _currentAdType = AdType.Continue;
        ShowAd();
    }

    /// <summary>
    /// Resumes the same game after a watched ad. The score and coins are kept, while the XP
    /// baseline is read again so the next game over animates only the new gain.
    /// </summary>
    void LetUserContinue()
    {
        GameManager.CurrentGameState.UserClickedContinue();

        AnalyticsHelper.UserWatchedContinueAd();

        _leveledUp = false;
        _experienceGained = false;
        _startXp = GameManager.CurrentGameState.GetCurrentXp();
        _endXp = 0;
        _initialLevelupCost = GameManager.CurrentGameState.GetLevelupCost();

        _continueUsed = true;

        // StartNextRound prepares and fades in a new question before the game-over panel is
        // hidden.
        StartNextRound();
        GameOverScreen.SetActive(false);
    }

    void Quit()
    {
        SceneManagement.LoadMainMenu();
    }
    #endregion

    #region Flag Related Methods

    void SetBackgroundImage()
    {
    }

    void HideBackgroundImage()
    {
        BackgroundImage.gameObject.SetActive(false);
    }
    #endregion

    #region Button Related Methods

    Tweener _brContinueColorTweener;
    Tweener _brQuitColorTweener;
    Tweener _brRestartColorTweener;
    /// <summary>
    /// Each question type maps to the method that fills the four labels from that type's flag
    /// lists.
    /// </summary>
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
    /// Picks the slot for the right name with Next(4) and fills the other three in order from
    /// WrongCountries[0..2]. Example: a roll of 2 puts the answer on button 2 and the wrong names
    /// on buttons 0, 1 and 3. Needs at least three wrong countries, each with a flag in the used
    /// list.
    /// </summary>
    void PrepareButtonsWithCountryNames()
    {
        switch (GameManager.RandomGenerator.Next(4))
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
    /// Same slot shuffle as the country version, using each wrong country's first historic flag
    /// name.
    /// </summary>
    void PrepareButtonsWithHistoricNames()
    {
        switch (GameManager.RandomGenerator.Next(4))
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
    /// Same slot shuffle, using each wrong country's first military flag name.
    /// </summary>
    void PrepareButtonsWithMilitaryNames()
    {
        switch (GameManager.RandomGenerator.Next(4))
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
    /// Same slot shuffle; the three wrong provincial names are read once before the switch.
    /// </summary>
    void PrepareButtonsWithCountryProvincialNames()
    {
        string firstWrongChoice = _currentQuizRound.WrongCountries[0].ProvincialFlags[0].Name;
        string secondWrongChoice = _currentQuizRound.WrongCountries[1].ProvincialFlags[0].Name;
        string thirdWrongChoice = _currentQuizRound.WrongCountries[2].ProvincialFlags[0].Name;

        switch (GameManager.RandomGenerator.Next(4))
        {
            case 0:
                _correctChoice = 0;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = firstWrongChoice;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = secondWrongChoice;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = thirdWrongChoice;
                break;
            case 1:
                _correctChoice = 1;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = firstWrongChoice;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = secondWrongChoice;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = thirdWrongChoice;
                break;
            case 2:
                _correctChoice = 2;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = firstWrongChoice;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = secondWrongChoice;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = thirdWrongChoice;
                break;
            case 3:
                _correctChoice = 3;
                ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().text = _currentQuizRound.ActiveFlag.Name;
                ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = firstWrongChoice;
                ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = secondWrongChoice;
                ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = thirdWrongChoice;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Disables the answer buttons and the joker but leaves them visible, so the feedback colors
    /// stay readable.
    /// </summary>
    void DeactivateButtons()
    {
        foreach (Button item in ChoiceButtons)
        {
            item.interactable = false;
        }

        RemoveWrongAnswersButton.interactable = false;
    }

    /// <summary>
    /// Makes every answer button visible and clickable again, undoing a joker from the previous
    /// question, then enables the joker only if the player can afford its current price.
    /// </summary>
    void ActivateButtons()
    {
        foreach (Button item in ChoiceButtons)
        {
            item.gameObject.SetActive(true);
            item.interactable = true;
        }

        int cost = _5050JokerCost * (_jokersUsedThisGame + 1);
        if (GameManager.AvailableCoins >= cost)
        {
            RemoveWrongAnswersButton.interactable = true;
        }
        else
        {
            RemoveWrongAnswersButton.interactable = false;
        }
    }

    /// <summary>
    /// Wires every button once; the Punch… handlers delay each action until a short press animation
    /// ends.
    /// </summary>
    void MapButtons()
    {
        ChoiceButtons[0].onClick.AddListener(SelectChoiceOne);
        ChoiceButtons[1].onClick.AddListener(SelectChoiceTwo);
        ChoiceButtons[2].onClick.AddListener(SelectChoiceThree);
        ChoiceButtons[3].onClick.AddListener(SelectChoiceFour);

        ContinueButton.onClick.AddListener(PunchAndRequestContinue);
        RestartButton.onClick.AddListener(PunchAndRestart);
        QuitButton.onClick.AddListener(PunchAndQuit);

        RemoveWrongAnswersButton.onClick.AddListener(PunchAndRemoveWrongAnswers);
        DoubleCoinButton.onClick.AddListener(PunchAndPlayDoubleCoinAd);
        StartButton.onClick.AddListener(PunchAndStartGame);
    }

    /// <summary>
    /// Start is disabled at once so a second tap cannot start the game twice; StartGame runs after
    /// the 0.4 s punch.
    /// </summary>
    void PunchAndStartGame()
    {
        StartButton.interactable = false;
        QuizAudioPlayer.Instance.PlayStartButtonSound();
        StartButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = delegate {
            StartGame();
        };


    }

    /// <summary>
    /// Restart plays a sound and, after the punch, hands scene loading to
    /// SceneManagement.StartGame.
    /// </summary>
    void PunchAndRestart()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        RestartButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = SceneManagement.StartGame;
    }

    void PunchAndRequestContinue()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ContinueButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = RequestContinue;
    }

    void PunchAndQuit()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        QuitButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = Quit;
    }

    void PunchAndRemoveWrongAnswers()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        RemoveWrongAnswersButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = RemoveTwoWrongAnswers;
    }

    void PunchAndPlayDoubleCoinAd()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        DoubleCoinButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = PlayDoubleCoinAd;
    }

    /// <summary>
    /// Hides the start screen, shows the background and plays the intro with the answer buttons
    /// disabled, so no choice can be made before the timer runs.
    /// </summary>
    void StartGame()
    {
        GameManager.CurrentGameLocation = GameManager.CurrentLocation.BlockedButton;
        DeactivateButtons();
        PlayIntroTweeners();
        BackgroundSpriteRenderer.gameObject.SetActive(true);
        StartScreenGameObject.SetActive(false);
        StartButton.interactable = true;
    }

    /// <summary>
    /// Staggered intro: the buttons grow in from 1.15 scale at 0.1, 0.5, 0.9 and 1.3 s, each over
    /// 0.4 s, and the HUD fades in at 2 s. When the last button finishes, at about 1.7 s, the timer
    /// text fades in and MakeGamePlayable starts play.
    /// </summary>
    void PlayIntroTweeners()
    {
        TimeLeftText.gameObject.SetActive(false);


        TimeLeftFillbar.DOFade(0f, 2f).From().SetDelay(0.1f);
        AvailableCoinsText.DOFade(0f, 0.3f).From().SetDelay(2f).SetEase(Ease.OutQuad);
        ScoreText.DOFade(0f, 0.3f).From().SetDelay(2f).SetEase(Ease.OutQuad);

        RemoveWrongAnswersButton.GetComponent<Image>().DOFade(0f, 0.3f).From().SetDelay(2f).SetEase(Ease.OutQuad);
        RemoveWrongAnswersButton.GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, 0.3f).From().SetDelay(2f).SetEase(Ease.OutQuad);
        RemoveWrongAnswersText.DOFade(0f, 0.3f).From().SetDelay(2f).SetEase(Ease.OutQuad);

        ChoiceButtons[0].transform.DOScale(1.15f, 0.4f).From().SetDelay(0.1f).SetEase(Ease.OutQuad);
        ChoiceButtons[0].GetComponent<Image>().DOFade(0f, 0.4f).From().SetDelay(0.1f).SetEase(Ease.OutQuad);
        ChoiceButtons[0].GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, 0.4f).From().SetDelay(0.1f).SetEase(Ease.OutQuad);

        ChoiceButtons[1].transform.DOScale(1.15f, 0.4f).From().SetDelay(0.5f).SetEase(Ease.OutQuad);
        ChoiceButtons[1].GetComponent<Image>().DOFade(0f, 0.4f).From().SetDelay(0.5f).SetEase(Ease.OutQuad);
        ChoiceButtons[1].GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, 0.4f).From().SetDelay(0.5f).SetEase(Ease.OutQuad);

        ChoiceButtons[2].transform.DOScale(1.15f, 0.4f).From().SetDelay(0.9f).SetEase(Ease.OutQuad);
        ChoiceButtons[2].GetComponent<Image>().DOFade(0f, 0.4f).From().SetDelay(0.9f).SetEase(Ease.OutQuad);
        ChoiceButtons[2].GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, 0.4f).From().SetDelay(0.9f).SetEase(Ease.OutQuad);

        ChoiceButtons[3].transform.DOScale(1.15f, 0.4f).From().SetDelay(1.3f).SetEase(Ease.OutQuad);
        ChoiceButtons[3].GetComponent<Image>().DOFade(0f, 0.4f).From().SetDelay(1.3f).SetEase(Ease.OutQuad);
        ChoiceButtons[3].GetComponentInChildren<TextMeshProUGUI>().DOFade(0f, 0.4f).From().SetDelay(1.3f).SetEase(Ease.OutQuad).onComplete = delegate {
            TimeLeftText.DOFade(0f, 0.3f).From().SetEase(Ease.OutQuad);
            TimeLeftText.gameObject.SetActive(true);
            MakeGamePlayable();
        };


       
    }

    /// <summary>
    /// Enables the answers and starts both the tick coroutine and the bar tween, the same pair
    /// StartNextRound starts for later questions.
    /// </summary>
    void MakeGamePlayable()
    {
        ActivateButtons();
        _timerRoutine = Timing.RunCoroutine(RunTimer().CancelWith(gameObject));
        StartTimerTween();
    }

    /// <summary>
    /// Fixed mappings from button index to choice number for the onClick listeners set in
    /// MapButtons.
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
    #endregion

    #region Text Related Methods
    /// <summary>
    /// Refreshes the score, coin and joker labels for a new question.
    /// </summary>
    private void ResetTexts()
    {
        ScoreText.text = $"\ue8d3 {_currentScore}";
        AvailableCoinsText.text = GameManager.AvailableCoins + " <sprite=0>";

        int cost = _5050JokerCost * (_jokersUsedThisGame + 1);
        // Every '5' character in the localized text is replaced with the current price; for
        // example, with one joker used, the 5s become 16.
        RemoveWrongAnswersText.text = I2.Loc.ScriptLocalization.Stuck_SP.Replace("5", cost.ToString());
    }
    #endregion
}
