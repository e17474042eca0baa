/*
 * A persistent singleton that links the game to Play Games. At start it signs in only when the
 * saved GoogleSynced preference is 1, and it announces a successful sign-in through
 * CustomEventDelegator. UnlockAchievement first updates the static score level for the five score
 * achievements. It then reports full progress for the achievement's Play Games id, which
 * AchievementId looks up. The level only ever rises, so unlocking score achievements out of order
 * still leaves the highest one recorded.
 */
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Unlocks the Play Games achievements; the score achievements also raise the score level that
/// the single-player game compares against.
/// </summary>
public class GooglePlayController : MonoBehaviour
{
    /// <summary>
    /// Member names also serve as localization keys: PopupManager.DisplayLocalAchievement
    /// lowercases them, so FlagTastic reads the terms achievement_flagtastic_title and
    /// achievement_flagtastic_text. Renaming a member therefore changes the text that is looked up.
    /// </summary>
    public enum Achievements
    {
        NewFlagger,
        FlagPas,
        Flagged,
        FlagTastic,
        FlagOLiscious,
        FlagGasmic,
        PentaFlag,
        Novice,
        Apprentice,
        Journeyman,
        Expert,
        Master,
        GrandMaster,
        NoFlagger,
        Returning,
        Addicted,
        TimeToFlagGoodbye,
        Skillful,
        Masterful,
        Impressive
    }

    /// <summary>
    /// Set by the first Awake and kept across scene loads.
    /// </summary>
    public static GooglePlayController Instance;

    /// <summary>
    /// Highest score whose achievement is unlocked: 0 none, then 1, 5, 10, 20 and 30.
    /// </summary>
    public static int CurrentScoreAchievementLevel;

    /// <summary>
    /// The first instance survives scene changes. Any later copy destroys its whole GameObject, so
    /// other components on that object are removed with it.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A device whose account is synced with Google signs in to Play Games at start;
    /// GSAuthentication then signs in through Google.
    /// </summary>
    private void Start()
    {
        // Only a stored value of exactly 1 lets the device sign in; any other value skips Play
        // Games activation entirely.
        if (PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced) != 1)
        {
            return;
        }

        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(success =>
        {
            // The delegator is checked for null before use, and a failed sign-in raises no event.
            if (success && CustomEventDelegator.Instance != null)
            {
                CustomEventDelegator.Instance.FireUserLoggedInToGooglePlay();
            }
        });
    }

        public void UnlockAchievement(Achievements achievement)
    {
        // Only the five score achievements touch the level; every other member goes straight to
        // the report below.
        switch (achievement)
        {
            case Achievements.NewFlagger:
                RaiseScoreLevel(1);
                break;
            case Achievements.Flagged:
                RaiseScoreLevel(5);
                break;
            case Achievements.FlagTastic:
                RaiseScoreLevel(10);
                break;
            case Achievements.FlagOLiscious:
                RaiseScoreLevel(20);
                break;
            case Achievements.FlagGasmic:
                RaiseScoreLevel(30);
                break;
        }

        // Reporting 100.0 progress unlocks the achievement. The empty callback discards the
        // result, so a failed report goes unnoticed.
        PlayGamesPlatform.Instance.ReportProgress(AchievementId(achievement), 100.0, success => { });
    }

    /// <summary>
    /// Keeps the maximum: with the level at 20, unlocking FlagTastic (10) leaves it at 20, while
    /// FlagGasmic raises it to 30.
    /// </summary>
    private static void RaiseScoreLevel(int level)
    {
        if (level > CurrentScoreAchievementLevel)
        {
            CurrentScoreAchievementLevel = level;
        }
    }

    private static string AchievementId(Achievements achievement)
    {
        switch (achievement)
        {
            case Achievements.NewFlagger: return GPGSIds.achievement_newflagger;
            case Achievements.FlagPas: return GPGSIds.achievement_flagpas;
            case Achievements.Flagged: return GPGSIds.achievement_flagged;
            case Achievements.FlagTastic: return GPGSIds.achievement_flagtastic;
            case Achievements.FlagOLiscious: return GPGSIds.achievement_flagoliscious;
            case Achievements.FlagGasmic: return GPGSIds.achievement_flaggasmic;
            case Achievements.PentaFlag: return GPGSIds.achievement_pentaflag;
            case Achievements.Novice: return GPGSIds.achievement_novice;
            case Achievements.Apprentice: return GPGSIds.achievement_apprentice;
            case Achievements.Journeyman: return GPGSIds.achievement_journeyman;
            case Achievements.Expert: return GPGSIds.achievement_expert;
            case Achievements.Master: return GPGSIds.achievement_master;
            case Achievements.GrandMaster: return GPGSIds.achievement_grandmaster;
            case Achievements.NoFlagger: return GPGSIds.achievement_noflagger;
            case Achievements.Returning: return GPGSIds.achievement_returning_flagger;
            case Achievements.Addicted: return GPGSIds.achievement_addicted;
            case Achievements.TimeToFlagGoodbye: return GPGSIds.achievement_time_to_flag_goodbye;
            case Achievements.Skillful: return GPGSIds.achievement_skillful;
            case Achievements.Masterful: return GPGSIds.achievement_masterful;
            // The default case covers Impressive, and also any value outside the named members.
            default: return GPGSIds.achievement_impressive;
        }
    }
}
