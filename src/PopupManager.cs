/*
 * A persistent singleton for UI messages. DisplayModal picks a localized title and text for the
 * modal type, then builds a prefab from Resources under the object tagged UIContainer. Achievement
 * and level-up notices share one panel: ShowNotice plays a sound, fills in both texts, shows the
 * panel and restarts the hide timer. DisplayLocalAchievement also records the achievement in
 * GameManager's current game state once it is shown.
 */
using System.Collections.Generic;
using I2.Loc;
using MovementEffects;
using TMPro;
using UnityEngine;

/// <summary>
/// Persistent singleton for the standard modals and the achievement and level-up notices.
/// </summary>
public class PopupManager : MonoBehaviour
{
    /// <summary>
    /// ConnectionTimeout and NotConnected have no case of their own in DisplayModal. Both fall
    /// through to the default connection-error title and text.
    /// </summary>
    public enum ModalType
    {
        AccountLocked,
        ChallengeRunning,
        ConnectionTimeout,
        ErrorUpdatingGameData,
        GooglePlayError,
        InvalidChallenge,
        InvalidFriendRequest,
        NotConnected,
        NotSynchronized,
        OldPasswordWrong,
        UsernameTaken,
        WrongBuildVersion,
        WrongCredentials
    }

    /// <summary>
    /// Seconds an achievement or level-up notice stays on screen.
    /// </summary>
    private const float NoticeSeconds = 3f;

    public static PopupManager Instance;

    public GameObject AchievementPopup;
    public TextMeshProUGUI AchievementTitle;
    public TextMeshProUGUI AchievementText;

    /// <summary>
    /// Holds the hide timer of the latest notice, so that a newer notice can cancel it.
    /// </summary>
    private CoroutineHandle _noticeRoutine;

    /// <summary>
    /// Same singleton pattern as the other managers: the first instance persists and later copies
    /// destroy themselves.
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
    /// Shows a confirm-only modal under the UI container; confirming closes it.
    /// </summary>
    public void DisplayModal(ModalType modalType)
    {
        string title;
        string text;
        // Every modal type except UsernameTaken gets a matching title and text pair. UsernameTaken
        // uses the shared Warning title instead.
        switch (modalType)
        {
            case ModalType.AccountLocked:
                title = ScriptLocalization.Account_locked_title;
                text = ScriptLocalization.Account_locked_text;
                break;
            case ModalType.ChallengeRunning:
                title = ScriptLocalization.Challenge_running_title;
                text = ScriptLocalization.Challenge_running_text;
                break;
            case ModalType.ErrorUpdatingGameData:
                title = ScriptLocalization.Error_updating_data_title;
                text = ScriptLocalization.Error_updating_data_description;
                break;
            case ModalType.GooglePlayError:
                title = ScriptLocalization.Google_play_error_title;
                text = ScriptLocalization.Google_play_error_text;
                break;
            case ModalType.InvalidChallenge:
                title = ScriptLocalization.Invalid_challenge_title;
                text = ScriptLocalization.Invalid_challenge_text;
                break;
            case ModalType.InvalidFriendRequest:
                title = ScriptLocalization.Error_handling_friend_request_title;
                text = ScriptLocalization.Error_handling_friend_request_text;
                break;
            case ModalType.NotSynchronized:
                title = ScriptLocalization.Not_synchronized_title;
                text = ScriptLocalization.Not_synchronized_text;
                break;
            case ModalType.OldPasswordWrong:
                title = ScriptLocalization.Wrong_old_pass_title;
                text = ScriptLocalization.Wrong_old_pass_text;
                break;
            case ModalType.UsernameTaken:
                title = ScriptLocalization.Warning;
                text = ScriptLocalization.Username_taken;
                break;
            case ModalType.WrongBuildVersion:
                title = ScriptLocalization.Error_wrong_build_version_title;
                text = ScriptLocalization.Error_wrong_build_version_text;
                break;
            case ModalType.WrongCredentials:
                title = ScriptLocalization.Wrong_credentials_title;
                text = ScriptLocalization.Wrong_credentials_text;
                break;
            default:
                title = ScriptLocalization.Connection_error_title;
                text = ScriptLocalization.Connection_error_text;
                break;
        }

        // The prefab is loaded from Resources on each call, and the result is cast because
        // Instantiate returns a plain Object here.
        var modal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)),
            GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;
        modal.GetComponent<ModalScreenHandler>().SetUpModal(title, text, null, null, true);
    }

    /// <summary>
    /// Shows the achievement and records it in the saved state, so it is not offered again.
    /// </summary>
    public void DisplayLocalAchievement(GooglePlayController.Achievements achievement)
    {
        // The term is built from the enum name, e.g. FlagOLiscious gives
        // achievement_flagoliscious_title and achievement_flagoliscious_text.
        var term = "achievement_" + achievement.ToString().ToLower();
        ShowNotice(ScriptLocalization.Get(term + "_title"), ScriptLocalization.Get(term + "_text"));
        // Persisting happens after the notice appears, so the notice is shown even though the
        // achievement is now marked as unlocked.
        GameManager.CurrentGameState.PersistUnlockedAchievement(achievement);
    }

    public void DisplayLevelUpAchievement()
    {
        // The notice text is the current ranking level as a number.
        ShowNotice(ScriptLocalization.Level_up, GameManager.CurrentGameState.GetRankingLevel().ToString());
    }

    private void ShowNotice(string title, string text)
    {
        QuizAudioPlayer.Instance.PlayAchievementSound();
        AchievementTitle.text = title;
        AchievementText.text = text;
        AchievementPopup.SetActive(true);
        // Cancels the previous hide timer first. Without this, an older timer could hide a new
        // notice early; with it, each notice gets the full NoticeSeconds.
        Timing.KillCoroutines(_noticeRoutine);
        _noticeRoutine = Timing.RunCoroutine(HideNotice());
    }

    private IEnumerator<float> HideNotice()
    {
        // Uses Timing's wait, so the delay runs through the MEC coroutine scheduler.
        yield return Timing.WaitForSeconds(NoticeSeconds);
        AchievementPopup.SetActive(false);
    }
}
