using Xunit;

public class MultiplayerMatchTests
{
    private static MultiplayerMatch NewMatch()
    {
        Play.FreshGame();
        PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Language, "en_US");
        GameManager.ReInitializeQuestionData();
        GSAuthentication.AccountId = "playerOne";
        var match = new MultiplayerMatch();
        match.InitializeEmpty();
        return match;
    }

    [Fact]
    public void MatchComesBackFromItsJsonWithScoresFromTheAnswers()
    {
        var match = NewMatch();
        match.SetAnswerResult(true);
        match.UseHint();

        var copy = MultiplayerQuizSerializer.JsonToMultiplayerMatch(MultiplayerQuizSerializer.MultiplayerMatchToJson(match));

        Assert.Equal("playerOne", copy.PlayerOneId);
        Assert.Equal(1, copy.PlayerOneScore);
        Assert.True(copy.PlayerOneUsedHint);
        Assert.False(copy.PlayerTwoUsedHint);
        Assert.Equal(MultiplayerMatch.Answer.CorrectAnswer, copy.PlayerOneAnswers[0]);
        Assert.Equal(1, copy.CurrentRound);
        Assert.Equal(3, copy.QuestionsPerRound);
        for (var i = 0; i < 6; i++)
        {
            Assert.Same(match.RoundsToPlay[i].ActiveFlag, copy.RoundsToPlay[i].ActiveFlag);
        }
    }

    [Fact]
    public void RoundAdvancesOnlyWhenBothPlayersAnsweredAndSidesFollowTheAccount()
    {
        var match = NewMatch();
        match.SetAnswerResult(true);
        match.AdvanceRound();
        Assert.Equal(1, match.CurrentRound);

        GSAuthentication.AccountId = "playerTwo";
        match.SetAnswerResult(false);
        match.AdvanceRound();
        match.CalculateNextQuestion();
        Assert.Equal(2, match.CurrentRound);
        Assert.Equal(1, match.NextQuestion);
        Assert.Equal(0, match.GetLocalScore());
        Assert.Equal(1, match.GetOpponentScore());
        Assert.Equal(MultiplayerMatch.Answer.CorrectAnswer, match.GetAnswerResult(0, "playerOne"));
        Assert.False(match.IsGameFinished());

        match.CurrentRound = 7;
        Assert.True(match.IsGameFinished());
    }
}
