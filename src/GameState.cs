/*
 * Holds the player's saved progress: highscore, win and fail streaks, ranking level and XP, local
 * achievement flags, multiplayer counters and cached challenge lists, plus a version number that
 * decides between the local and the cloud save. Gameplay code calls the mutators (SetHighscore,
 * AddNewWin, AddNewFail, IncreaseXpAndCheckLevelup and the counter methods). These update the
 * fields and trigger achievements, rate prompts and leaderboard reports, and many of them persist
 * through SaveLoadManager.SaveGameState. _highscore, _failsInARow and _winsInARow each have a
 * companion field (_hlsn, _flsn, _wlsn) that ValidateScoreIntegrity uses as an upper bound. New
 * highscores and level-ups bump _version through IncreaseCloudSaveVersion, and ApplyCloudSave
 * overwrites local values only with a newer or forced cloud copy.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[Serializable]
public class GameState
{
    #region Multiplayer ad fix stuff



    /// <summary>
    /// Counts multiplayer answers since the last reset; IncreaseMPAdsCounter and ResetMPAdsCounter
    /// are the only changes made here, and each saves at once.
    /// </summary>
    public int MultiplayerAnswersWithoutAd;
    public int PendingMultiplayerWins;

    public int NewFinishedMultiplayerGames;
    public int NewPendingFriendRequests;

    public bool NewMultiplayerGamesPending;
    public bool NewFriendRequestsPending;

    #endregion

    /// <summary>
    /// Best single-player score; SetHighscore only ever raises it, while ValidateScoreIntegrity and
    /// ApplyCloudSave can lower it.
    /// </summary>
    private int _highscore;
    /// <summary>
    /// Upper bound for _highscore checked by ValidateScoreIntegrity; every SetHighscore call whose
    /// score exceeds it raises it, and ApplyCloudSave sets it equal to the cloud highscore.
    /// </summary>
    private int _hlsn;

    /// <summary>
    /// Each increment of these counters is saved at once; ApplyCloudSave does not restore them.
    /// </summary>
    private int _clickedContinues;
    private int _usedDoublings;

    /// <summary>
    /// AddNewFail keeps _flsn equal to _failsInARow after each increment, and AddNewWin zeroes
    /// both.
    /// </summary>
    private int _failsInARow;
    private int _flsn;

    /// <summary>
    /// AddNewWin keeps _wlsn equal to _winsInARow after each increment, and AddNewFail zeroes both.
    /// </summary>
    private int _winsInARow;
    private int _wlsn;



    /// <summary>
    /// Orders save states, where a higher value is newer; here it only grows, capped at
    /// int.MaxValue, except when ApplyCloudSave copies the cloud value.
    /// </summary>
    private int _version;

    /// <summary>
    /// _currentRanking is the level index, and the next level costs
    /// ExperienceNeededForUnlocks[_currentRanking + 1]; _currentXp is progress toward that cost,
    /// not lifetime XP.
    /// </summary>
    private int _currentRanking;
    private int _currentXp;

    /// <summary>
    /// One flag per locally shown achievement, indices 0 to 19; the index of each achievement is
    /// fixed by the matching switches in IsLocalAchievementUnlocked and PersistUnlockedAchievement,
    /// which must stay in step.
    /// </summary>
    private bool[] _achievementUnlocks = new bool[20];

    /// <summary>
    /// Cached multiplayer lists, null on a freshly constructed GameState and replaced by reference
    /// through the Set methods.
    /// </summary>
    public List<FinishedChallengeObject> FinishedGamesChallengeObjects;
    public List<PendingGameObject> PendingChallengeObjects;

    public GameState()
    {

    }

    /// <summary>
    /// Clamps each value down to its companion field: _highscore 900 with _hlsn 750 becomes 750,
    /// while _highscore 700 with _hlsn 750 is left alone. Nothing is saved here, so the caller
    /// decides when to persist.
    /// </summary>
    public void ValidateScoreIntegrity()
    {
        if (_highscore > _hlsn)
        {
            _highscore = _hlsn;
        }

        if (_failsInARow > _flsn)
        {
            _failsInARow = _flsn;
        }

        if (_winsInARow > _wlsn)
        {
            _winsInARow = _wlsn;
        }
    }

    /// <summary>
    /// Returns true only when score beats the stored highscore. On a record the steps run in this
    /// order: store the score, raise _hlsn, bump and save the version (and perhaps upload it), show
    /// the rate dialog, then report to the leaderboard if Play Games is signed in; the report
    /// callback ignores the result.
    /// </summary>
    public bool SetHighscore(int score)
    {
        if (score > _highscore)
        {
            _highscore = score;

            UpdateHighscoreShadow(score);

            IncreaseCloudSaveVersion();

            ShowRateMeDialog();

            if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                UnityEngine.Social.ReportScore(_highscore, "YOUR_LEADERBOARD_ID", success =>
                {

                });
            }

            return true;
        }

        // A non-record still raises _hlsn to score when it is larger: _highscore 800, _hlsn 500
        // and score 600 leave _hlsn at 600. Nothing is saved on this path.
        UpdateHighscoreShadow(score);

        return false;
    }

    public int GetHighscore()
    {
        return _highscore;
    }

    private void UpdateHighscoreShadow(int score)
    {
        if (score > _hlsn)
        {
            _hlsn = score;
        }
    }

    /// <summary>
    /// Ends any win streak and extends the fail streak. Because _winsInARow is zeroed first, the
    /// achievement check that follows can only match fail thresholds. Nothing is saved here.
    /// </summary>
    public void AddNewFail()
    {
        _winsInARow = 0;
        _wlsn = 0;

        _failsInARow++;
        _flsn = _failsInARow;

        // Signed-in players get Play Games unlocks and everyone else gets local popups, and the
        // two paths use different thresholds for some streaks.
        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            CheckForGoogleAchievement();
        }
        else
        {
            CheckForLocalAchievement();
        }
    }

    /// <summary>
    /// Shows local popups at exact streak counts (wins 5, 10, 20 and 30, fails 10 and 25), each
    /// skipped if its slot in _achievementUnlocks is already set. It does nothing when PopupManager
    /// has no instance. No flag is set here; recording an unlock is the job of
    /// PersistUnlockedAchievement.
    /// </summary>
    private void CheckForLocalAchievement()
    {
        if (PopupManager.Instance == null)
        {
            return;
        }

        if (_winsInARow == 5 && !IsLocalAchievementUnlocked(GooglePlayController.Achievements.PentaFlag))
        {
            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.PentaFlag);
        }

        if (_winsInARow == 10 && !IsLocalAchievementUnlocked(GooglePlayController.Achievements.Skillful))
        {
            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.Skillful);
        }

        if (_winsInARow == 20 && !IsLocalAchievementUnlocked(GooglePlayController.Achievements.Masterful))
        {
            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.Masterful);
        }

        if (_winsInARow == 30 && !IsLocalAchievementUnlocked(GooglePlayController.Achievements.Impressive))
        {
            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.Impressive);
        }


        if (_failsInARow == 10 && !IsLocalAchievementUnlocked(GooglePlayController.Achievements.NoFlagger))
        {
            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.NoFlagger);
        }

        if (_failsInARow == 25 && !IsLocalAchievementUnlocked(GooglePlayController.Achievements.TimeToFlagGoodbye))
        {
            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.TimeToFlagGoodbye);
        }
    }

    /// <summary>
    /// Unlocks Play Games achievements at wins 5, 10, 50 and 100 and at fails 10 and 50. Unlike the
    /// local path, no local flag is consulted, so every call that lands on a threshold sends the
    /// unlock.
    /// </summary>
    private void CheckForGoogleAchievement()
    {
        if (GooglePlayController.Instance == null)
        {
            return;
        }

        if (_winsInARow == 5)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.PentaFlag);
        }

        if (_winsInARow == 10)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.Skillful);
        }

        if (_winsInARow == 50)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.Masterful);
        }

        if (_winsInARow == 100)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.Impressive);
        }

        if (_failsInARow == 10)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.NoFlagger);
        }

        if (_failsInARow == 50)
        {
            GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.TimeToFlagGoodbye);
        }
    }

    /// <summary>
    /// Mirror of AddNewFail: the fail streak is zeroed first, so only win thresholds can match.
    /// With _winsInARow at 4, this call makes it 5 and triggers PentaFlag. Nothing is saved here.
    /// </summary>
    public void AddNewWin()
    {
        _failsInARow = 0;
        _flsn = 0;

        _winsInARow++;
        _wlsn = _winsInARow;

        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            CheckForGoogleAchievement();
        }
        else
        {
            CheckForLocalAchievement();
        }
    }

    /// <summary>
    /// Each click is counted and written out immediately through SaveLoadManager;
    /// UserUsedDoubleCoins does the same for doublings.
    /// </summary>
    public void UserClickedContinue()
    {
        _clickedContinues++;

        SaveLoadManager.SaveGameState(this);
    }

    public void UserUsedDoubleCoins()
    {
        _usedDoublings++;

        SaveLoadManager.SaveGameState(this);
    }

    /// <summary>
    /// Posts _highscore to GameSparks as a durable PostSpHighscore event, only once the user has
    /// chosen a username. GrabbedLeaderboardData is cleared before the request is sent, whatever
    /// the outcome.
    /// </summary>
    public void UploadHighScore()
    {
        if (GSAuthentication.UserSelectedUsername == true)
        {
            MultiplayerGameManager.GrabbedLeaderboardData = false;
            new GameSparks.Api.Requests.LogEventRequest()
                .SetEventKey("PostSpHighscore")
                .SetEventAttribute("highscore", _highscore)
                .SetDurable(true)
                .Send((GameSparks.Api.Responses.LogEventResponse response) =>
                {
                    if (!response.HasErrors)
                    {
                        // On success, if the world highscore is already loaded and ours now beats
                        // it, GetWorldHighscore(true) requests it again; a response with errors is
                        // ignored.
                        if (GameManager.WorldHighscoreLoaded && _highscore > GameManager.WorldHighscore)
                        {
                            GameManager.Instance.GetWorldHighscore(true);
                        }
                    }
                });
        }
    }

    #region RATE

    /// <summary>
    /// Logs the rate request to analytics, then shows the rate box; it is called on every new
    /// highscore and on every level-up to rank 2 or above.
    /// </summary>
    private void ShowRateMeDialog()
    {
        AnalyticsHelper.HighscoreRateRequest();
        PaperPlaneTools.RateBox.Instance.Show();
    }

    #endregion

    #region AD_STUFF

    public void IncreaseMPAdsCounter()
    {
        MultiplayerAnswersWithoutAd++;
        SaveLoadManager.SaveGameState(this);
    }

    public void ResetMPAdsCounter()
    {
        MultiplayerAnswersWithoutAd = 0;
        SaveLoadManager.SaveGameState(this);
    }

    #endregion

    public void Save()
    {
        SaveLoadManager.SaveGameState(this);
    }

    #region MULTIPLAYER

    /// <summary>
    /// Stores the caller's list by reference, not a copy, then saves; passing null clears the
    /// cache.
    /// </summary>
    public void SetFinishedChallengeObjects(List<FinishedChallengeObject> finishedChallengeObjects)
    {
        FinishedGamesChallengeObjects = finishedChallengeObjects;
        Save();
    }

    public void SetPendingChallengeObjects(List<PendingGameObject> pendingChallengeObjects)
    {
        PendingChallengeObjects = pendingChallengeObjects;
        Save();
    }

    #endregion

    /// <summary>
    /// Bumps the version and saves locally, then uploads through GamesparksSavegameSerializer only
    /// when the Cloudsave preference exists and equals 1. At int.MaxValue the whole method does
    /// nothing, so neither the save nor the upload happens.
    /// </summary>
    public void IncreaseCloudSaveVersion()
    {
        if (_version < int.MaxValue)
        {
            _version++;

            SaveLoadManager.SaveGameState(this);

            if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) &&
                PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave) == 1)
            {
                GamesparksSavegameSerializer.UploadSavegame(this);
            }
        }
    }

    public int GetVersion()
    {
        return _version;
    }

    /// <summary>
    /// Copies highscore (h), version (v), ranking (r), XP (x) and coins (c) from the cloud JSON.
    /// Without force it applies only a strictly newer version: with local 12, cloud 12 changes
    /// nothing and cloud 13 overwrites all five. Streaks, achievement flags and counters are
    /// untouched. _hlsn is set equal to the new highscore so ValidateScoreIntegrity will not clamp
    /// it back down.
    /// </summary>
    public void ApplyCloudSave(JSONNode jsonNode, bool force = false)
    {
        int cloudsaveVersion = jsonNode["v"];

        if (force)
        {
            _highscore = jsonNode["h"];
            _hlsn = _highscore;

            _version = jsonNode["v"];
            _currentRanking = jsonNode["r"];
            _currentXp = jsonNode["x"];

            GameManager.AvailableCoins = jsonNode["c"];

            Save();
        }
        else
        {
            if (cloudsaveVersion > _version)
            {
                _highscore = jsonNode["h"];
                _hlsn = _highscore;
                _version = jsonNode["v"];
                _currentRanking = jsonNode["r"];
                _currentXp = jsonNode["x"];

                GameManager.AvailableCoins = jsonNode["c"];

                Save();
            }
        }
    }

    /// <summary>
    /// Adds amount XP and returns whether a level was gained. With rank 3,
    /// ExperienceNeededForUnlocks[4] at 500, _currentXp 450 and amount 80, the total 530 reaches
    /// 500, so the leftover 30 becomes _currentXp and the rank rises to 4. At most one level is
    /// gained per call, even if the leftover exceeds the next cost. Once the table has no next
    /// entry, XP just accumulates.
    /// </summary>
    public bool IncreaseXpAndCheckLevelup(int amount)
    {
        bool leveledUp = false;

        if (_currentRanking + 1 < GameManager.Instance.ExperienceNeededForUnlocks.Length)
        {
            int requiredXpForNextLevelup = GameManager.Instance.ExperienceNeededForUnlocks[_currentRanking + 1];

            if (_currentXp + amount < requiredXpForNextLevelup)
            {
                _currentXp += amount;
            }
            else
            {
                leveledUp = true;
                int remainingXp = amount - (requiredXpForNextLevelup - _currentXp);
                _currentXp = remainingXp;
                IncreaseRankingLevel();
            }
        }
        else
        {
            _currentXp += amount;
        }

        // Saved on every path; on a level-up, IncreaseRankingLevel has already saved once through
        // IncreaseCloudSaveVersion.
        Save();
        return leveledUp;
    }

    public int GetCurrentXp()
    {
        return _currentXp;
    }

    /// <summary>
    /// Raises the rank by one, shows the rate dialog from rank 2 up, then grants the reward for the
    /// new rank. After that it bumps the cloud save version (which saves and perhaps uploads) and
    /// uploads the rank through GSAuthentication.
    /// </summary>
    private void IncreaseRankingLevel()
    {
        _currentRanking++;

        if (_currentRanking >= 2)
        {
            AnalyticsHelper.LevelupRateRequest();
            ShowRateMeDialog();
        }

        // Ranks 1, 6, 11, 16, 21 and 27 unlock a named achievement, through Play Games when signed
        // in and otherwise as a local popup. Rank 26 and every other rank show the generic
        // level-up popup instead.
        switch (_currentRanking)
        {
            case 1:
                {
                    if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                    {
                        GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.Novice);
                    }
                    else
                    {
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.Novice);
                        }
                    }
                }
                break;
            case 6:
                {
                    if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                    {
                        GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.Apprentice);
                    }
                    else
                    {
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.Apprentice);
                        }
                    }
                }
                break;
            case 11:
                {
                    if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                    {
                        GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.Journeyman);
                    }
                    else
                    {
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayLocalAchievement(
                                GooglePlayController.Achievements.Journeyman);
                        }
                    }
                }
                break;
            case 16:
                {
                    if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                    {
                        GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.Expert);
                    }
                    else
                    {
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.Expert);
                        }
                    }
                }
                break;
            case 21:
                {
                    if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                    {
                        GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.Master);
                    }
                    else
                    {
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.Master);
                        }
                    }
                }
                break;
            case 26:
                {
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayLevelUpAchievement();
                    }
                }
                break;
            case 27:
                {
                    if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                    {
                        GooglePlayController.Instance.UnlockAchievement(GooglePlayController.Achievements.GrandMaster);
                    }
                    else
                    {
                        if (PopupManager.Instance != null)
                        {
                            PopupManager.Instance.DisplayLocalAchievement(GooglePlayController.Achievements.GrandMaster);
                        }
                    }
                }
                break;
            default:
                {
                    if (PopupManager.Instance != null)
                    {
                        PopupManager.Instance.DisplayLevelUpAchievement();
                    }
                } break;
        }

        IncreaseCloudSaveVersion();
        GSAuthentication.Instance.UploadRank();
    }

    public int GetRankingLevel()
    {
        return _currentRanking;
    }

    /// <summary>
    /// Cost of the next level, or the fixed 10000000 once no next entry exists. With an 8-entry
    /// table and rank 7, index 8 is out of range, so 10000000 is returned.
    /// </summary>
    public int GetLevelupCost()
    {
        if (_currentRanking + 1 < GameManager.Instance.ExperienceNeededForUnlocks.Length)
        {
            return GameManager.Instance.ExperienceNeededForUnlocks[_currentRanking + 1];
        }

        return 10000000;
    }

    /// <summary>
    /// Same lookup for any level: a targetLevel at or past the table length gives 10000000, and any
    /// other value gives the table entry at that index.
    /// </summary>
    public int GetLevelupCost(int targetLevel)
    {
        if (targetLevel >= GameManager.Instance.ExperienceNeededForUnlocks.Length)
        {
            return 10000000;
        }

        return GameManager.Instance.ExperienceNeededForUnlocks[targetLevel];
    }

    /// <summary>
    /// Maps each achievement to its slot in _achievementUnlocks. Any enum value not listed falls
    /// through and returns true, so it counts as already unlocked and CheckForLocalAchievement
    /// would never show it.
    /// </summary>
    public bool IsLocalAchievementUnlocked(GooglePlayController.Achievements achievement)
    {
        switch (achievement)
        {
            case GooglePlayController.Achievements.NewFlagger:
                return _achievementUnlocks[0];
            case GooglePlayController.Achievements.FlagPas:
                return _achievementUnlocks[1];
            case GooglePlayController.Achievements.Flagged:
                return _achievementUnlocks[2];
            case GooglePlayController.Achievements.FlagTastic:
                return _achievementUnlocks[3];
            case GooglePlayController.Achievements.FlagOLiscious:
                return _achievementUnlocks[4];
            case GooglePlayController.Achievements.FlagGasmic:
                return _achievementUnlocks[5];
            case GooglePlayController.Achievements.PentaFlag:
                return _achievementUnlocks[6];
            case GooglePlayController.Achievements.Novice:
                return _achievementUnlocks[7];
            case GooglePlayController.Achievements.Apprentice:
                return _achievementUnlocks[8];
            case GooglePlayController.Achievements.Journeyman:
                return _achievementUnlocks[9];
            case GooglePlayController.Achievements.Expert:
                return _achievementUnlocks[10];
            case GooglePlayController.Achievements.Master:
                return _achievementUnlocks[11];
            case GooglePlayController.Achievements.GrandMaster:
                return _achievementUnlocks[12];
            case GooglePlayController.Achievements.NoFlagger:
                return _achievementUnlocks[13];
            case GooglePlayController.Achievements.Returning:
                return _achievementUnlocks[14];
            case GooglePlayController.Achievements.Addicted:
                return _achievementUnlocks[15];
            case GooglePlayController.Achievements.TimeToFlagGoodbye:
                return _achievementUnlocks[16];
            case GooglePlayController.Achievements.Skillful:
                return _achievementUnlocks[17];
            case GooglePlayController.Achievements.Masterful:
                return _achievementUnlocks[18];
            case GooglePlayController.Achievements.Impressive:
                return _achievementUnlocks[19];
        }

        return true;
    }

    /// <summary>
    /// Sets the achievement's slot, using the same indices as IsLocalAchievementUnlocked, and
    /// saves; an unlisted value returns early without saving.
    /// </summary>
    public void PersistUnlockedAchievement(GooglePlayController.Achievements achievement)
    {
        switch (achievement)
        {
            case GooglePlayController.Achievements.NewFlagger:
                _achievementUnlocks[0] = true;
                break;
            case GooglePlayController.Achievements.FlagPas:
                _achievementUnlocks[1] = true;
                break;
            case GooglePlayController.Achievements.Flagged:
                _achievementUnlocks[2] = true;
                break;
            case GooglePlayController.Achievements.FlagTastic:
                _achievementUnlocks[3] = true;
                break;
            case GooglePlayController.Achievements.FlagOLiscious:
                _achievementUnlocks[4] = true;
                break;
            case GooglePlayController.Achievements.FlagGasmic:
                _achievementUnlocks[5] = true;
                break;
            case GooglePlayController.Achievements.PentaFlag:
                _achievementUnlocks[6] = true;
                break;
            case GooglePlayController.Achievements.Novice:
                _achievementUnlocks[7] = true;
                break;
            case GooglePlayController.Achievements.Apprentice:
                _achievementUnlocks[8] = true;
                break;
            case GooglePlayController.Achievements.Journeyman:
                _achievementUnlocks[9] = true;
                break;
            case GooglePlayController.Achievements.Expert:
                _achievementUnlocks[10] = true;
                break;
            case GooglePlayController.Achievements.Master:
                _achievementUnlocks[11] = true;
                break;
            case GooglePlayController.Achievements.GrandMaster:
                _achievementUnlocks[12] = true;
                break;
            case GooglePlayController.Achievements.NoFlagger:
                _achievementUnlocks[13] = true;
                break;
            case GooglePlayController.Achievements.Returning:
                _achievementUnlocks[14] = true;
                break;
            case GooglePlayController.Achievements.Addicted:
                _achievementUnlocks[15] = true;
                break;
            case GooglePlayController.Achievements.TimeToFlagGoodbye:
                _achievementUnlocks[16] = true;
                break;
            case GooglePlayController.Achievements.Skillful:
                _achievementUnlocks[17] = true;
                break;
            case GooglePlayController.Achievements.Masterful:
                _achievementUnlocks[18] = true;
                break;
            case GooglePlayController.Achievements.Impressive:
                _achievementUnlocks[19] = true;
                break;
            default:
                return;
        }

        Save();
    }
}
