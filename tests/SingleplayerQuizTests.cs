/*
 * Drives the singleplayer quiz through a scripted host session, sending text commands such as
 * click, wait and show and searching the returned screen dump for expected labels. The tests cover
 * scoring, game over by a wrong answer or the timer, the joker's rising price, continue and double
 * coins paid by ads, ads that do not finish, and level-up popups. One test reuses a data folder in
 * a second session to check what was saved.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SingleplayerQuizTests
{
    [Fact]
    public void RightAnswerScoresAndAWrongOneEndsTheGameWithItsResultsKept()
    {
        var data = Play.NewDataFolder();
        using (var session = Play.InMainMenu(data))
        {
            session.Run("click StartGameButton");
            session.Run("wait 1");
            // Before any game is played, the best score reads 0.
            Assert.Contains("Your best\ue8d3\n0\"", session.Run("show"));
            session.Run("click StartButton");
            session.Run("wait 3");
            // The waits let the round appear; a right answer adds one coin and shows the first
            // achievement.
            session.Answer(true);
            session.Run("wait 0.6");
            var afterRight = session.Run("show");
            Assert.Contains("1 <sprite=0>", afterRight);
            Assert.Contains("AchievementTitle: \"Newflagger\"", afterRight);

            session.Run("wait 6");
            session.Answer(false);
            session.Run("wait 6");
            var gameOver = session.Run("show");
            Assert.Contains("Your score: 1", gameOver);
            Assert.Contains("Gold earned: 1", gameOver);
            // The single right answer earns 2 XP toward a 100 XP level, and beating the best of 0
            // shows the new highscore logo instead of the game over one.
            Assert.Contains("XpBarText: \"2 / 100 XP (+2)\"", gameOver);
            Assert.Contains("[image] NewHighscoreLogo", gameOver);
            Assert.DoesNotContain("GameOverLogo", gameOver);

            session.Run("click RateLaterButton");
            session.Run("click QuitButton");
            session.Run("wait 1");
            Assert.Contains("StartGameButton", session.Run("show"));
        }

        // A new session on the same data folder must show the saved best score and coin, and the
        // achievement popup must not come back.
        using (var restarted = new HostSession(data))
        {
            restarted.Run("wait 1");
            restarted.Run("click StartGameButton");
            restarted.Run("wait 1");
            var start = restarted.Run("show");
            Assert.Contains("Your best\ue8d3\n1\"", start);
            Assert.Contains("1 <sprite=0>", start);
            restarted.Run("click StartButton");
            restarted.Run("wait 3");
            restarted.Answer(true);
            restarted.Run("wait 0.6");
            Assert.DoesNotContain("Newflagger", restarted.Run("show"));
        }
    }

    [Fact]
    public void TimerRunningOutEndsTheGameWithoutOffers()
    {
        using (var session = Play.InMainMenu())
        {
            Play.StartQuiz(session);
            // After 15 seconds the timer reads 0s; the later game over screen offers neither
            // continue nor double coins.
            session.Run("wait 15");
            Assert.Contains("TimeLeftText: \"0s\"", session.Run("show"));
            session.Run("wait 5");
            var gameOver = session.Run("show");
            Assert.Contains("[image] GameOverLogo", gameOver);
            Assert.DoesNotContain("ContinueButton", gameOver);
            Assert.DoesNotContain("DoubleCoinButton", gameOver);
            session.Run("click RestartButton");
            session.Run("wait 1");
            Assert.Contains("[button] StartButton", session.Run("show"));
        }
    }

    [Fact]
    public void JokerCostsEightThenSixteenThenTwentyFourAndLocksWhenCoinsRunShort()
    {
        using (var session = new HostSession(Play.DeviceWith(48)))
        {
            session.Run("wait 1");
            Play.StartQuiz(session);
            // Starting with 48 coins, jokers cost 8, 16 and 24 and each right answer adds one:
            // 48-8=40, 41-16=25, 26-24=2, leaving 3 after the third answer.
            foreach (var coinsLeft in new[] { 40, 25, 2 })
            {
                session.Run("click RemoveWrongAnswersButton");
                session.Run("wait 0.5");
                var shown = session.Run("show");
                Assert.Contains(coinsLeft + " <sprite=0>", shown);
                // Splitting on the choice button label counts the remaining choices, and the joker
                // must leave two.
                Assert.Equal(2, shown.Split("[button] Choice").Length - 1);
                session.Answer(true);
                session.Run("wait 6");
            }

            var fourth = session.Run("show");
            Assert.Contains("3 <sprite=0>", fourth);
            // The next joker costs 32, more than the 3 coins left, so its button is disabled.
            Assert.Contains("[button] RemoveWrongAnswersButton \"50/50\" (disabled)", fourth);
            Assert.Contains("for 32 gold", fourth);
        }
    }

    [Fact]
    public void ContinueAndDoubleCoinsArePaidWithAFinishedAd()
    {
        using (var session = Play.InMainMenu())
        {
            Play.StartQuiz(session);
            Play.PlayToGameOverWithOnePoint(session);
            session.Run("click RateLaterButton");
            // Continue resumes the same game with the score of 1 kept and the offer gone.
            session.Run("click ContinueButton");
            session.Run("wait 1");
            var resumed = session.Run("show");
            Assert.DoesNotContain("ContinueButton", resumed);
            Assert.Contains("ScoreText: \"\ue8d3 1\"", resumed);

            session.Run("wait 1");
            // Losing again reaches game over, and doubling the one coin earned gives 2 gold and
            // removes the button.
            session.Answer(false);
            session.Run("wait 6");
            session.Run("click DoubleCoinButton");
            session.Run("wait 1");
            var doubled = session.Run("show");
            Assert.Contains("Gold earned: 2", doubled);
            Assert.Contains("2 <sprite=0>", doubled);
            Assert.DoesNotContain("DoubleCoinButton", doubled);
        }
    }

    [Theory]
    [InlineData("Failed")]
    [InlineData("Skipped")]
    public void AnAdThatIsNotFinishedGrantsNothingAndTheAdCountersAreKept(string adResult)
    {
        // The second argument sets the ad result the session reports.
        using (var session = Play.InMainMenu(null, adResult))
        {
            Play.StartQuiz(session);
            Play.PlayToGameOverWithOnePoint(session);
            session.Run("click RateLaterButton");
            session.Run("click DoubleCoinButton");
            session.Run("wait 1");
            var shown = session.Run("show");
            // An unfinished ad shows an error, leaves coins at 1 and keeps the double coin button
            // for another try.
            Assert.Contains("ErrorTitle", shown);
            Assert.Contains("1 <sprite=0>", shown);
            Assert.Contains("[button] DoubleCoinButton", shown);
            session.Run("click ErrorConfirmButton");
            session.Run("wait 1");
            Assert.DoesNotContain("ErrorTitle", session.Run("show"));

            // The saved prefs must still count two questions, one right and one wrong, and one
            // game since the last ad, so the unfinished ad did not reset them.
            var prefs = File.ReadAllText(Path.Combine(session.DataFolder, "playerprefs.json"));
            Assert.Contains("\"QuestionsSinceLastAd\":2", prefs);
            Assert.Contains("\"GamesSinceLastAd\":1", prefs);
        }
    }

    [Theory]
    [InlineData(98, "AchievementTitle: \"Novice\"", "XpBarText: \"0 / 150 XP (+2)\"")]
    [InlineData(248, "AchievementTitle: \"Level up!\"", "AchievementText: \"2\"")]
    public void LevelUpAtGameOverShowsItsPopup(int xpBefore, string title, string detail)
    {
        // With 98 XP, the 2 earned reach 100, so Novice shows and the bar restarts at 0 / 150;
        // with 248, the total of 250 equals 100 plus 150, and the popup reads Level up! with 2.
        using (var session = new HostSession(Play.DeviceWith(0, xpBefore)))
        {
            session.Run("wait 1");
            Play.StartQuiz(session);
            Play.PlayToGameOverWithOnePoint(session);
            var gameOver = session.Run("show");
            Assert.Contains(title, gameOver);
            Assert.Contains(detail, gameOver);
        }
    }
}
