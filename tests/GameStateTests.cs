using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class GameStateTests
{
    private static GameState FreshState()
    {
        Play.FreshGame();
        new GameObject("GSAuthentication").AddComponent<GSAuthentication>();
        return GameManager.CurrentGameState;
    }

    [Fact]
    public void HighscoreOnlyRisesAndATamperedOneFallsBackToItsShadow()
    {
        var state = FreshState();
        Assert.True(state.SetHighscore(100));
        Assert.False(state.SetHighscore(80));
        Assert.Equal(100, state.GetHighscore());

        typeof(GameState).GetField("_highscore", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(state, 500);
        state.ValidateScoreIntegrity();
        Assert.Equal(100, state.GetHighscore());
    }

    [Fact]
    public void ExperienceLevelsUpOnceAndKeepsTheRemainder()
    {
        var state = FreshState();
        Assert.False(state.IncreaseXpAndCheckLevelup(80));
        Assert.True(state.IncreaseXpAndCheckLevelup(50));
        Assert.Equal(1, state.GetRankingLevel());
        Assert.Equal(30, state.GetCurrentXp());
        Assert.Equal(GameManager.Instance.ExperienceNeededForUnlocks[2], state.GetLevelupCost());

        Assert.True(state.IncreaseXpAndCheckLevelup(5000));
        Assert.Equal(2, state.GetRankingLevel());
        Assert.Equal(10000000, state.GetLevelupCost(GameManager.Instance.ExperienceNeededForUnlocks.Length));
    }

    [Fact]
    public void CloudSaveWinsOnlyWithAHigherVersionUnlessForced()
    {
        var state = FreshState();
        state.SetHighscore(10);
        var older = JSON.Parse("{\"v\":1,\"h\":3,\"r\":2,\"x\":40,\"c\":7}");

        state.ApplyCloudSave(older);
        Assert.Equal(10, state.GetHighscore());

        state.ApplyCloudSave(older, true);
        Assert.Equal(3, state.GetHighscore());
        Assert.Equal(2, state.GetRankingLevel());
        Assert.Equal(40, state.GetCurrentXp());
        Assert.Equal(7, GameManager.AvailableCoins);

        state.ApplyCloudSave(JSON.Parse("{\"v\":2,\"h\":9,\"r\":3,\"x\":0,\"c\":1}"));
        Assert.Equal(9, state.GetHighscore());
        Assert.Equal(2, state.GetVersion());
    }

    [Fact]
    public void SavedProgressAndAchievementsSurviveALoad()
    {
        var state = FreshState();
        Assert.Equal(1, PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Sound));
        Assert.False(state.IsLocalAchievementUnlocked(GooglePlayController.Achievements.NewFlagger));

        state.SetHighscore(12);
        state.PersistUnlockedAchievement(GooglePlayController.Achievements.NewFlagger);

        var loaded = SaveLoadManager.LoadGameState();
        Assert.NotSame(state, loaded);
        Assert.Equal(12, loaded.GetHighscore());
        Assert.True(loaded.IsLocalAchievementUnlocked(GooglePlayController.Achievements.NewFlagger));
        Assert.False(loaded.IsLocalAchievementUnlocked(GooglePlayController.Achievements.FlagPas));
    }
}
