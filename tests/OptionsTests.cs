/*
 * Checks the options screen with the game running in this process. This lets each test read the
 * game's static state directly (music, scheduled notifications, bandwidth mode, saved preferences,
 * consents) as well as the printed screen. StartInOptions ends any earlier game, then starts a new
 * one at the main menu on the given data folder and opens the options. Calling it twice on one
 * folder acts as a restart that keeps the saved settings.
 */
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using GameSparks.Core;
using InGameAudio;
using PaperPlaneTools;
using Xunit;

public class OptionsTests : System.IDisposable
{
    /// <summary>
    /// The current test's game, replaced by each StartInOptions and checked for exceptions when the
    /// test class is disposed.
    /// </summary>
    private LocalGame _game;

    public void Dispose()
    {
        _game.Dispose();
    }

    private string Run(params string[] commands)
    {
        return _game.Run(commands);
    }

    private void StartInOptions(string data)
    {
        // Disposing the previous game asserts that its error output held no exception.
        _game?.Dispose();
        _game = LocalGame.InMainMenu(data);
        Run("click OptionsButton", "wait 1");
    }

    [Fact]
    public void TogglesTakeEffectAndSurviveARestart()
    {
        var data = Play.NewDataFolder();
        StartInOptions(data);
        Assert.True(InAudio.Music.IsPlaying(QuizAudioPlayer.Instance.BackgroundMusic));
        Run("toggle SoundToggle", "toggle NotificationToggle", "toggle BandwidthToggle", "toggle CloudSaveToggle", "wait 0.5");
        Assert.False(InAudio.Music.IsPlaying(QuizAudioPlayer.Instance.BackgroundMusic));
        Assert.Empty(NotificationManager.Scheduled);
        Assert.True(GameManager.LowBandwidthMode);
        Assert.Equal(0, PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Cloudsave));

        // On the second start with the same folder, each toggle keeps the state it was left in and
        // the music stays off.
        StartInOptions(data);
        var options = Run("show");
        Assert.Contains("[toggle] SoundToggle on", options);
        Assert.Contains("[toggle] NotificationToggle off", options);
        Assert.Contains("[toggle] BandwidthToggle on", options);
        Assert.Contains("[toggle] CloudSaveToggle off", options);
        Assert.False(InAudio.Music.IsPlaying(QuizAudioPlayer.Instance.BackgroundMusic));

        // Switching sound and notifications back restarts the music and schedules notifications
        // again.
        Run("toggle SoundToggle", "toggle NotificationToggle", "wait 0.5");
        Assert.True(InAudio.Music.IsPlaying(QuizAudioPlayer.Instance.BackgroundMusic));
        Assert.NotEmpty(NotificationManager.Scheduled);
    }

    [Fact]
    public void DeletingTheSavegameAsksFirst()
    {
        StartInOptions(Play.NewDataFolder());
        // Coins and highscore are set straight on the static GameManager of the game in this
        // process.
        GameManager.AddCoins(30);
        GameManager.CurrentGameState.SetHighscore(7);

        Assert.Contains("ModalDescription", Run("click DeleteSavegameButton", "wait 1", "show"));
        // Declining the question keeps the 30 coins; confirming clears both the coins and the
        // saved highscore.
        Assert.DoesNotContain("ModalDescription", Run("click NoButton", "wait 1", "show"));
        Assert.Equal(30, GameManager.AvailableCoins);

        Run("click DeleteSavegameButton", "wait 1", "click YesButton", "wait 1");
        Assert.Equal(0, GameManager.AvailableCoins);
        Assert.Equal(0, SaveLoadManager.LoadGameState().GetHighscore());
        Assert.DoesNotContain("ModalDescription", Run("show"));
    }

    [Fact]
    public void LanguageConsentAndRatingAreAskedFromTheOptions()
    {
        StartInOptions(Play.NewDataFolder());
        // Choosing German stores "de_DE" and relabels the start button as "Spielen".
        Run("click SelectLanguageButton", "wait 1", "click GermanButton", "wait 1");
        Assert.Equal("de_DE", PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language));
        Assert.Contains("[button] StartGameButton \"Spielen\"", Run("click HomeButton", "wait 1", "show"));

        Run("click OptionsButton", "wait 1", "click GamesparksConsentButton", "wait 0.1", "toggle AcceptToggle", "wait 0.1", "click ConfirmConsent", "wait 0.1");
        Assert.True(GdprPrefsManager.IsConsentGranted(GdprPrefsManager.GdprPrefsKey.GamesparksConsentGranted));
        // A denied consent counts as answered but not granted, and no consent question is left on
        // screen.
        Run("click FirebaseConsentButton", "wait 0.1", "click DenyConsentButton", "click ConfirmDenyButton", "wait 0.1");
        Assert.False(GdprPrefsManager.IsConsentUnanswered(GdprPrefsManager.GdprPrefsKey.FirebaseConsentGranted));
        Assert.False(GdprPrefsManager.IsConsentGranted(GdprPrefsManager.GdprPrefsKey.FirebaseConsentGranted));
        Assert.DoesNotContain("ConsentQuestionText", Run("show"));

        Assert.Contains("RateTitle", Run("click RateNowButton", "wait 0.1", "show"));
        // While the rating box is open the location is BlockedButton. Declining marks the box
        // declined and returns to the options menu.
        Assert.Equal(GameManager.CurrentLocation.BlockedButton, GameManager.CurrentGameLocation);
        Assert.DoesNotContain("RateTitle", Run("click RateNoButton", "wait 0.1", "show"));
        Assert.True(RateBox.Instance.Declined);
        Assert.Equal(GameManager.CurrentLocation.OptionsMenu, GameManager.CurrentGameLocation);
    }
}
