using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class OnlineTests
{
    /// <summary>
    /// Gives the raw JSON text, so callers either parse it for typed values or search it for an
    /// exact "key":value pair as the game wrote it.
    /// </summary>
    private static string Prefs(string dataFolder)
    {
        return File.ReadAllText(Path.Combine(dataFolder, "playerprefs.json"));
    }

    /// <summary>A player who plays one game with one point and picks a username on the way.</summary>
    private static void RegisterAfterFirstGame(IDevice game, string name)
    {
        Play.StartQuiz(game);
        game.Answer(true);
        game.Run("wait 6");
        game.Answer(false);
        game.Run("wait 6", "click RateLaterButton", "type NameInputField " + name, "click ConfirmButton", "wait 1");
        // The consent question is answered only when the printed screen lists it, so the helper
        // works whether or not the game asks for consent at this point.
        if (game.Run("show").Contains("ConsentQuestionText"))
        {
            game.Run("toggle AcceptToggle", "wait 0.1", "click ConfirmConsent", "wait 1");
        }
    }

    [Fact]
    public void ANewDeviceSignsInWithItsBonusTheNextStartReusesTheSignInAndASignInTheBackendForgotIsMadeAnew()
    {
        using var backend = Play.Backend();
        var data = Play.NewDataFolder();
        using (var device = Play.InMainMenu(data))
        {
            // The wait lets the first sign-in answer. The missing ConnectingText and the one-day
            // bonus text show the device got through and was granted the first day of the streak.
            var menu = device.Run("wait 1", "show");
            Assert.DoesNotContain("ConnectingText", menu);
            Assert.Contains("BonusDescriptionText: \"Login streak: 1 Day!\"", menu);
        }
        Assert.NotNull(backend.Server.PlayerById(Play.Device(data, "userId")));
        var prefs = JsonNode.Parse(Prefs(data));
        Assert.Equal(1, (int)prefs["ClaimedLoginDays"]);
        Assert.Equal(10, (int)prefs["Coins"]);
        // NextLoginBonus holds DateTime.ToBinary as a string; decoded, it lies in the future, so
        // the next claim is not due yet.
        Assert.True(DateTime.FromBinary(long.Parse((string)prefs["NextLoginBonus"])) > DateTime.Now);

        // The token tells a reused sign-in (the same token after the second start) from a new one
        // (a different token after the third).
        var token = Play.Device(data, "authToken");
        using (var device = new HostSession(data))
        {
            // The second start against the same backend shows no bonus text, and the bonus
            // overview has only day 1 claimed plus the date of the next one.
            var menu = device.Run("wait 2", "show");
            Assert.DoesNotContain("ConnectingText", menu);
            Assert.DoesNotContain("BonusDescriptionText", menu);
            var overview = device.Run("click LoginBonusButton", "wait 1", "show");
            Assert.Contains("[image] ClaimedDay1", overview);
            Assert.DoesNotContain("ClaimedDay2", overview);
            Assert.Contains("NextLoginBonusDate", overview);
        }
        Assert.Equal(token, Play.Device(data, "authToken"));

        // A fresh backend puts its own address in the environment, so this host meets a server
        // that knows neither the player nor the token. The game signs in anew, is greeted with a
        // one-day streak again, and can still open the leaderboard.
        using (Play.Backend())
        using (var device = new HostSession(data))
        {
            var menu = device.Run("wait 2", "show");
            Assert.DoesNotContain("ConnectingText", menu);
            Assert.Contains("BonusDescriptionText: \"Login streak: 1 Day!\"", menu);
            Assert.Contains("SingleplayerTab", device.Run("wait 4", "click LeaderboardButton", "wait 2", "show"));
        }
        Assert.NotEqual(token, Play.Device(data, "authToken"));
    }

    [Fact]
    public void TheNextDayOfTheStreakGrantsTheBonusAgain()
    {
        using var backend = Play.Backend();
        var data = Play.NewDataFolder();
        // Dispose waits for the host to quit, so the first day's claim is in playerprefs.json
        // before the test edits it.
        Play.InMainMenu(data).Dispose();
        // Moving the backend clock a day ahead and the stored NextLoginBonus a minute into the
        // past makes both sides treat the second day as due. The edited prefs are written back
        // before the next host reads them.
        backend.Server.Now = () => DateTime.UtcNow.AddDays(1);
        var prefs = JsonNode.Parse(Prefs(data));
        prefs["NextLoginBonus"] = DateTime.Now.AddMinutes(-1).ToBinary().ToString();
        File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs.ToJsonString());

        using (var device = new HostSession(data))
        {
            Assert.Contains("BonusDescriptionText: \"Login streak: 2 Days!\"", device.Run("wait 2", "show"));
        }
        // The first day left 10 coins, so a total of 30 means the second day added 20.
        Assert.Equal(30, (int)JsonNode.Parse(Prefs(data))["Coins"]);
    }

    [Fact]
    public void AUsernameIsCheckedThenKeptAndTheNextStartSignsInWithIt()
    {
        using var backend = Play.Backend();
        using (var alice = Play.InMainMenu())
        {
            // Alice takes the name first on a device of her own, so Bob's attempt at the same name
            // is refused.
            RegisterAfterFirstGame(alice, "Alice");
        }

        string data;
        using (var bob = Play.InMainMenu())
        {
            // The folder is kept outside the block because the checks after Bob's host has quit
            // read its files.
            data = bob.DataFolder;
            RegisterAfterFirstGame(bob, "Alice");
            var taken = bob.Run("show");
            // Expected texts come from the game's localization. A taken name leaves the OK button
            // enabled, while a name too short ("Bo") disables it.
            Assert.Contains("ErrorMessage: \"" + I2.Loc.ScriptLocalization.Username_taken + "\"", taken);
            Assert.Contains("[button] ConfirmButton \"OK\"", taken);

            var tooShort = bob.Run("type NameInputField Bo", "show");
            Assert.Contains("ErrorMessage: \"" + I2.Loc.ScriptLocalization.Name_too_short + "\"", tooShort);
            Assert.Contains("[button] ConfirmButton \"OK\" (disabled)", tooShort);

            bob.Run("type NameInputField Bobby", "click ConfirmButton", "wait 1");
            Assert.DoesNotContain("NameInputField", bob.Run("show"));
        }

        Assert.Contains("\"Username\":\"Bobby\"", Prefs(data));
        Assert.Contains("\"UsernamePasswordSet\":1", Prefs(data));
        Assert.Equal("Bobby", backend.Server.PlayerById(Play.Device(data, "userId")).UserName);

        // Deleting the stored sign-in forces the next start to sign in with the username and
        // password kept in the preferences. The userId read afterwards comes from the file that
        // sign-in wrote, and it still belongs to Bobby.
        File.Delete(Path.Combine(data, "gamesparks.json"));
        using (var restarted = new HostSession(data))
        {
            Assert.DoesNotContain("ConnectingText", restarted.Run("wait 2", "show"));
        }
        Assert.Equal("Bobby", backend.Server.PlayerById(Play.Device(data, "userId")).UserName);
    }

    [Fact]
    public void StoredCredentialsSignInWithoutACloudSaveAndWrongOnesShowWrongCredentialsThenLocked()
    {
        using var backend = Play.Backend();
        var data = Play.NewDataFolder();
        // This device first gets a sign-in of its own. SignInAs then deletes it and stores Alice's
        // credentials ("secret" is OtherPlayer's default password), so the next start must use
        // them.
        Play.InMainMenu(data).Dispose();
        Play.OtherPlayer(backend, "Alice");

        Play.SignInAs(data, "Alice", "secret");
        using (var device = new HostSession(data))
        {
            Assert.DoesNotContain("ConnectingText", device.Run("wait 2", "show"));
        }

        Play.SignInAs(data, "Alice", "wrong");
        using (var device = new HostSession(data))
        {
            Assert.Contains("ModalTitle: \"" + I2.Loc.ScriptLocalization.Wrong_credentials_title + "\"", device.Run("wait 2", "show"));
        }

        // Three more failed sign-ins are sent straight to the backend after the device's own. The
        // next start then shows the locked-account title instead of the wrong-credentials one.
        for (var attempt = 0; attempt < 3; attempt++)
        {
            Play.Request(backend, new JsonObject { ["@class"] = ".AuthenticationRequest", ["userName"] = "Alice", ["password"] = "wrong" });
        }
        using (var device = new HostSession(data))
        {
            Assert.Contains("ModalTitle: \"" + I2.Loc.ScriptLocalization.Account_locked_title + "\"", device.Run("wait 2", "show"));
        }
    }

    [Fact]
    public void WithoutTheBackendTheQuizStillPlaysAndALostBackendEndsInTheTimeoutModal()
    {
        using (var offline = Play.InMainMenu())
        {
            // There is no Backend here: the environment points at a loopback port where nothing
            // listens. The menu keeps showing "Connecting..." yet the quiz still counts the right
            // answer.
            Assert.Contains("ConnectingText: \"Connecting...\"", offline.Run("show"));
            Play.StartQuiz(offline);
            offline.Answer(true);
            Assert.Contains("1 <sprite=0>", offline.Run("wait 1", "show"));
        }

        // Not in a using, because the backend has to go away in the middle of the session.
        var backend = Play.Backend();
        using (var device = new HostSession(Play.NewDataFolder()))
        {
            device.Run("show");
            // The check for the backend has answered, the sign-in has not gone out yet.
            System.Threading.Thread.Sleep(1000);
            // Disposing stops the server while the host is still to sign in, which ends in the
            // connection-error modal. The modal appears over the language choice because this new
            // data folder never passed the first launch.
            backend.Dispose();
            var shown = device.Run("wait 2", "show");
            Assert.Contains("ModalTitle: \"" + I2.Loc.ScriptLocalization.Connection_error_title + "\"", shown);
            Assert.Contains("[button] EnglishButton", shown);
        }
    }

    [Fact]
    public void ANewHighscoreIsPostedAndTheWorldScoreShowsOnTheStartScreen()
    {
        using var backend = Play.Backend();
        var data = Play.NewDataFolder();
        using (var device = Play.InMainMenu(data))
        {
            RegisterAfterFirstGame(device, "Alice");
            // After registering with a one-point game, a second game scores two: the right answer
            // here and the one in PlayToGameOverWithOnePoint, before its wrong answer ends the
            // game.
            device.Run("click RestartButton", "wait 1", "click StartButton", "wait 3");
            device.Answer(true);
            device.Run("wait 6");
            Play.PlayToGameOverWithOnePoint(device);
        }
        // The backend keeps 2 as the highscore, which the next start shows as the world score.
        Assert.Equal(2, backend.Server.PlayerById(Play.Device(data, "userId")).Highscore);

        using (var device = new HostSession(data))
        {
            var start = device.Run("wait 2", "click StartGameButton", "wait 1", "show");
            Assert.Contains(I2.Loc.ScriptLocalization.World_score + "\n2\"", start);
        }
    }

    [Fact]
    public void LeaderboardsListBothBoardsInOrderAndCloseOnAConnectionError()
    {
        using var backend = Play.Backend();
        var zed = Play.OtherPlayer(backend, "Zed");
        // Zed posts 9 through the backend before this device exists. This device then posts 4 with
        // its own token and gets 3 wins set directly on its server record.
        Play.Request(backend, new JsonObject { ["@class"] = ".LogEventRequest", ["authToken"] = zed, ["eventKey"] = "PostSpHighscore", ["highscore"] = 9 });
        var data = Play.NewDataFolder();
        using (var device = Play.InMainMenu(data))
        {
            var me = Play.Device(data, "authToken");
            Play.Request(backend, new JsonObject { ["@class"] = ".LogEventRequest", ["authToken"] = me, ["eventKey"] = "PostSpHighscore", ["highscore"] = 4 });
            backend.Server.PlayerById(Play.Device(data, "userId")).Wins = 3;

            var single = device.Run("click LeaderboardButton", "wait 2", "show");
            Assert.Matches("Position: \"#1\"\\s+Username: \"Zed\"\\s+Score: \"9\"", single);
            // This device never chose a username, so its row at position 2, below Zed's 9, shows
            // an empty name.
            Assert.Matches("Position: \"#2\"\\s+Username: \"\"\\s+Score: \"4\"", single);
            Assert.Contains("MyRank: \"Pos: #2\"", single);

            var multi = device.Run("click MultiplayerTab", "wait 0.5", "show");
            Assert.Contains("MyScoreText: \"" + I2.Loc.ScriptLocalization.Wins + ": 3\"", multi);
            // Only the text from the MultiplayerTab line on is searched; Zed posted a
            // single-player score alone, so he must not appear there.
            Assert.DoesNotContain("Zed", multi.Substring(multi.IndexOf("MultiplayerTab")));

            Assert.DoesNotContain("SingleplayerTab", device.Run("click CloseLeaderboardButton", "wait 1", "show"));
        }

        using (var device = new HostSession(data))
        {
            device.Run("wait 2");
            // Stopping the server after the sign-in leaves a running session whose leaderboard
            // request fails. YesButton on the error modal then closes the leaderboard.
            backend.Server.Stop();
            var error = device.Run("click LeaderboardButton", "wait 1", "show");
            Assert.Contains("ModalTitle: \"" + I2.Loc.ScriptLocalization.Connection_error_title + "\"", error);
            Assert.DoesNotContain("SingleplayerTab", device.Run("click YesButton", "wait 1", "show"));
        }
    }

    [Fact]
    public void CloudSaveBringsTheProgressToAnotherDeviceUnlessItIsSwitchedOff()
    {
        using var backend = Play.Backend();
        var first = Play.NewDataFolder();
        using (var device = Play.InMainMenu(first))
        {
            RegisterAfterFirstGame(device, "Alice");
        }
        // The password the registration generated lets other devices sign in as Alice.
        var password = (string)JsonNode.Parse(Prefs(first))["GeneratedPassword"];
        var cloudSave = backend.Server.PlayerById(Play.Device(first, "userId")).CloudSave;
        // The one-point game is in the uploaded save as "h":1.
        Assert.Contains("\"h\":1", cloudSave);

        var second = Play.NewDataFolder();
        Play.InMainMenu(second).Dispose();
        // The second device passes the first launch, then signs in as Alice. With cloud save on,
        // its start screen shows her local score of 1.
        Play.SignInAs(second, "Alice", password);
        using (var device = new HostSession(second))
        {
            var start = device.Run("wait 2", "click StartGameButton", "wait 1", "show");
            Assert.Contains(I2.Loc.ScriptLocalization.Local_Score + "\ue8d3\n1\"", start);
            Assert.Contains("11 <sprite=0>", start);
        }

        var third = Play.NewDataFolder();
        using (var device = Play.InMainMenu(third))
        {
            // The third device turns cloud save off before signing in as Alice, so it starts with
            // a local score of 0. Its own one-point game leaves the backend's save exactly as the
            // first device uploaded it.
            device.Run("click OptionsButton", "wait 1", "toggle CloudSaveToggle", "click HomeButton", "wait 1");
        }
        Play.SignInAs(third, "Alice", password);
        using (var device = new HostSession(third))
        {
            Assert.Contains(I2.Loc.ScriptLocalization.Local_Score + "\ue8d3\n0\"", device.Run("wait 2", "click StartGameButton", "wait 1", "show"));
            device.Run("click StartButton", "wait 3");
            Play.PlayToGameOverWithOnePoint(device);
        }
        Assert.Equal(cloudSave, backend.Server.PlayerById(Play.Device(first, "userId")).CloudSave);
    }

    [Fact]
    public void ConsentsTheRankAndTheSaveOfTheLevelUpReachTheBackend()
    {
        using var backend = Play.Backend();
        // A device with 0 coins and 96 experience is saved in this process before the host starts
        // on it.
        var data = Play.DeviceWith(0, 96);
        using (var device = new HostSession(data))
        {
            // Consent for the backend is granted from the options, so the consents checked below
            // were sent by the game itself.
            device.Run("wait 2", "click OptionsButton", "wait 1", "click GamesparksConsentButton", "wait 0.1", "toggle AcceptToggle", "wait 0.1", "click ConfirmConsent", "wait 1");
            device.Run("click HomeButton", "wait 1");
            Play.StartQuiz(device);
            Play.PlayToGameOverWithOnePoint(device);
            // The level-up game is no new highscore: only the level-up uploads the save.
            device.Run("click RestartButton", "wait 1", "click StartButton", "wait 3");
            Play.PlayToGameOverWithOnePoint(device);
        }
        var player = backend.Server.PlayerById(Play.Device(data, "userId"));
        Assert.Contains("\"GamesparksConsentGranted\":\"granted\"", player.Consents);
        Assert.Equal(1, player.Rank);
        // Only the end of the save is compared: the fields the level-up upload ends with.
        Assert.EndsWith("\"x\":0,\"r\":1}", player.CloudSave);
    }
}
