using System.IO;
using System.Text.Json.Nodes;
using GooglePlayGames;
using I2.Loc;
using Xunit;

/// <summary>The account window: GameSparks account, Google Play and Twitch links, against the backend stand-in.</summary>
public class AccountTests
{
    /// <summary>
    /// Glyph strings that the Google and Twitch sync-state labels show; the tests compare them as
    /// they stand.
    /// </summary>
    private const string Synced = "\uF00C";
    private const string NotSynced = "\uF00D";

    /// <summary>
    /// Reads one string field of the sign-in file in the data folder. Reading userId after a fresh
    /// start shows which backend player that start signed into.
    /// </summary>
    private static string Device(string dataFolder, string key)
    {
        return (string)JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "gamesparks.json")))[key];
    }

    /// <summary>
    /// Parses the stored preferences, so a test can read what the game saved, or edit the values
    /// and write them back before the next start.
    /// </summary>
    private static JsonNode Prefs(string dataFolder)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "playerprefs.json")));
    }

    /// <summary>The device's sign-in is gone (a new device id too), so the next start has to sign in again.</summary>
    private static void ForgetSignIn(string dataFolder)
    {
        File.Delete(Path.Combine(dataFolder, "gamesparks.json"));
    }

    /// <summary>From the main menu into one container of the account window.</summary>
    private static string Open(IDevice device, string containerButton)
    {
        // The waits let the simulated clock run between the clicks, and the returned string is the
        // final capture of the opened container.
        return device.Run("click AccountButton", "wait 1", "click " + containerButton, "wait 0.1", "show");
    }

    private static string Modal(string title)
    {
        // The title line of a modal as it appears in a capture, with the title in quotes, for use
        // with Assert.Contains.
        return "ModalTitle: \"" + title + "\"";
    }

    /// <summary>
    /// Each field rule is tried in turn: a two-letter name, a five-character password, then a
    /// confirmation that differs. Each gives its own error line while the button stays disabled.
    /// The backend then rejects a name that is already held, and a free name closes the window.
    /// </summary>
    [Fact]
    public void RegisteringChecksTheFieldsAndTheNameThenNamesThisPlayer()
    {
        using var backend = Play.Backend();
        // Takes the name that is tried first, so the backend answers that it is taken.
        Play.OtherPlayer(backend, "Alice");
        var data = Play.NewDataFolder();
        using (var device = Play.InMainMenu(data))
        {
            // Before anything is typed, the login button is shown disabled.
            Assert.Contains("[button] ContextSensitiveButton \"" + ScriptLocalization.Login + "\" (disabled)", Open(device, "GamesparksAccountButton"));
            device.Run("toggle NewAccountToggle", "wait 0.1");

            // Both fields are too short here; the name error is checked now, and the password
            // error only after the name has been made long enough.
            var tooShort = device.Run("type UsernameInputField Al", "type PasswordInputField 12345", "wait 0.1", "show");
            Assert.Contains("UsernameError: \"" + ScriptLocalization.Name_too_short + "\"", tooShort);
            tooShort = device.Run("type UsernameInputField Alice", "wait 0.1", "show");
            Assert.Contains("PasswordError: \"" + ScriptLocalization.Password_too_short + "\"", tooShort);
            var differ = device.Run("type PasswordInputField 123456", "type ConfirmPasswordInputField 123457", "wait 0.1", "show");
            Assert.Contains("ConfirmPasswordError: \"" + ScriptLocalization.Passwords_not_matching + "\"", differ);
            Assert.Contains("[button] ContextSensitiveButton \"" + ScriptLocalization.Register + "\" (disabled)", differ);

            // With matching passwords the button works and the request reaches the backend, whose
            // taken-name answer shows as a warning modal.
            var taken = device.Run("type ConfirmPasswordInputField 123456", "wait 0.1", "click ContextSensitiveButton", "wait 1", "show");
            Assert.Contains(Modal(ScriptLocalization.Warning), taken);
            Assert.Contains("ModalDescription: \"" + ScriptLocalization.Username_taken + "\"", taken);

            // YesButton dismisses the warning; the container button missing from the capture marks
            // that registration went through and the window closed.
            var closed = device.Run("click YesButton", "type UsernameInputField Alicia", "wait 0.1", "click ContextSensitiveButton", "wait 1", "show");
            Assert.DoesNotContain("GamesparksAccountButton", closed);
        }
        // The backend player behind the stored userId has the second name and the password, and
        // that name is also kept in the local prefs.
        var player = backend.Server.PlayerById(Device(data, "userId"));
        Assert.Equal(("Alicia", "123456"), (player.UserName, player.Password));
        Assert.Equal("Alicia", (string)Prefs(data)["Username"]);
    }

    [Fact]
    public void LoggingInOnASecondDeviceBringsTheCloudSaveAndTheNextStartUsesTheCredentials()
    {
        using var backend = Play.Backend();
        var bob = Play.OtherPlayer(backend, "Bob", "secret1");
        // Gives the other player a cloud save through a raw LogEvent request made with that
        // player's auth token; its c value, 42, is what the device's Coins preference holds after
        // loading.
        Play.Request(backend, new JsonObject { ["@class"] = ".LogEventRequest", ["authToken"] = bob, ["eventKey"] = "CloudSave", ["data"] = "{\"v\":5,\"h\":7,\"c\":42,\"x\":3,\"r\":1}" });
        var data = Play.NewDataFolder();
        using (var device = Play.InMainMenu(data))
        {
            Open(device, "GamesparksAccountButton");
            // A wrong password brings up the wrong-credentials modal instead of signing in.
            var wrong = device.Run("type UsernameInputField Bob", "type PasswordInputField secret2", "wait 0.1", "click ContextSensitiveButton", "wait 1", "show");
            Assert.Contains(Modal(ScriptLocalization.Wrong_credentials_title), wrong);

            // With the right password the game offers the cloud save, and accepting it closes the
            // window.
            var cloud = device.Run("click YesButton", "type PasswordInputField secret1", "wait 0.1", "click ContextSensitiveButton", "wait 1", "show");
            Assert.Contains(Modal(ScriptLocalization.Load_Cloud_Save_), cloud);
            Assert.DoesNotContain("GamesparksAccountButton", device.Run("click YesButton", "wait 1", "show"));
        }
        var bobId = Device(data, "userId");
        Assert.Equal("Bob", backend.Server.PlayerById(bobId).UserName);
        Assert.Equal(42, (int)Prefs(data)["Coins"]);

        // With the sign-in file gone the next start must log in again; no connecting text after 2
        // seconds and the same userId show that it used the stored credentials.
        ForgetSignIn(data);
        using (var device = new HostSession(data))
        {
            Assert.DoesNotContain("ConnectingText", device.Run("wait 2", "show"));
        }
        Assert.Equal(bobId, Device(data, "userId"));
    }

    [Fact]
    public void APlayerWithAGeneratedPasswordSetsOneAndTheNextStartUsesIt()
    {
        using var backend = Play.Backend();
        var data = Play.NewDataFolder();
        using (var device = Play.InMainMenu(data))
        {
            // One quiz with one right and one wrong answer, then rating later, entering a name and
            // accepting consent, gives a named player who has not set a password.
            Play.StartQuiz(device);
            device.Answer(true);
            device.Run("wait 6");
            device.Answer(false);
            device.Run("wait 6", "click RateLaterButton", "type NameInputField Carol", "click ConfirmButton", "wait 1",
                "toggle AcceptToggle", "wait 0.1", "click ConfirmConsent", "wait 1", "click QuitButton", "wait 1");

            var form = Open(device, "GamesparksAccountButton");
            Assert.Contains("UsernameText: \"Carol\"", form);
            // No old-password field is shown, as this player has no password of their own to
            // confirm.
            Assert.DoesNotContain("OldPasswordInputField", form);
            var differ = device.Run("type PasswordInputField abcdef", "type ConfirmPasswordInputField abcdeg", "wait 0.1", "show");
            // A mismatched confirmation keeps Set Password disabled.
            Assert.Contains("[button] ContextSensitiveButton \"" + ScriptLocalization.Set_Password + "\" (disabled)", differ);
            device.Run("type ConfirmPasswordInputField abcdef", "wait 0.1", "click ContextSensitiveButton", "wait 1");
            Assert.DoesNotContain("GamesparksAccountButton", device.Run("show"));
        }
        var carolId = Device(data, "userId");
        // The backend holds the new password; after the sign-in is forgotten, the next start still
        // reaches the same userId.
        Assert.Equal("abcdef", backend.Server.PlayerById(carolId).Password);

        ForgetSignIn(data);
        using (var device = new HostSession(data))
        {
            device.Run("wait 2");
        }
        Assert.Equal(carolId, Device(data, "userId"));
    }

    [Fact]
    public void ChangingThePasswordNeedsTheOldOneAndTheNextStartUsesTheNewOne()
    {
        using var backend = Play.Backend();
        var data = Play.NewDataFolder();
        // One start and close gives the data folder the prefs and sign-in files that the lines
        // below edit.
        Play.InMainMenu(data).Dispose();
        Play.OtherPlayer(backend, "Dana", "secret1");
        // The prefs are marked as belonging to a player with a set name and password, matching the
        // backend player made just above; the sign-in is then forgotten so the next start logs in
        // with these values.
        var prefs = Prefs(data);
        prefs["UsernamePasswordSet"] = 1;
        prefs["Username"] = "Dana";
        prefs["Password"] = "secret1";
        File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs.ToJsonString());
        ForgetSignIn(data);

        using (var device = new HostSession(data))
        {
            device.Run("wait 2");
            Assert.Contains("[button] ContextSensitiveButton \"" + ScriptLocalization.Change_Password + "\" (disabled)", Open(device, "GamesparksAccountButton"));
            // The window is left with Cancel and the account container opened again before typing.
            device.Run("click GamesparksCancelButton", "wait 1", "click GamesparksAccountButton", "wait 0.1");
            var wrong = device.Run("type OldPasswordInputField secret2", "type PasswordInputField newpass", "type ConfirmPasswordInputField newpass", "wait 0.1",
                "click ContextSensitiveButton", "wait 1", "show");
            // Exactly one modal title is in the capture, so a wrong old password gives a single
            // dialog.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(wrong, "ModalTitle"));
            Assert.Contains(Modal(ScriptLocalization.Wrong_old_pass_title), wrong);
            // With the right old password the change goes through and the window closes.
            device.Run("click YesButton", "type OldPasswordInputField secret1", "wait 0.1", "click ContextSensitiveButton", "wait 1");
            Assert.DoesNotContain("GamesparksAccountButton", device.Run("show"));
        }
        var danaId = Device(data, "userId");
        // The backend holds the new password, and the next start after forgetting the sign-in
        // reaches the same userId with it.
        Assert.Equal("newpass", backend.Server.PlayerById(danaId).Password);

        ForgetSignIn(data);
        using (var device = new HostSession(data))
        {
            device.Run("wait 2");
        }
        Assert.Equal(danaId, Device(data, "userId"));
    }

    [Fact]
    public void GoogleSyncLinksThePlayerAndDesyncUnlinksIt()
    {
        using var backend = Play.Backend();
        var data = Play.NewDataFolder();
        using (var device = Play.InMainMenu(data))
        {
            var open = Open(device, "GoogleAccountButton");
            Assert.Contains("GoogleAccountSynced: \"" + NotSynced + "\"", open);
            Assert.Contains("[button] DesyncGoogleAccountButton \"Desync\" (disabled)", open);

            // The second click comes before any wait; after one second no loading text is left and
            // the linked state is shown, with Sync disabled.
            var synced = device.Run("click SyncWithGoogleButton", "click SyncWithGoogleButton", "wait 1", "show");
            Assert.DoesNotContain("LoadingText", synced);
            Assert.Contains("GoogleAccountSynced: \"" + Synced + "\"", synced);
            Assert.Contains("GoogleAccountName: \"" + PlayGamesPlatform.LocalUserName + "\"", synced);
            Assert.Contains("[button] SyncWithGoogleButton \"Sync\" (disabled)", synced);
        }
        var player = backend.Server.PlayerById(Device(data, "userId"));
        // GY is the key under which the backend keeps this player's Google link.
        Assert.True(player.Links.ContainsKey("GY"));
        Assert.Equal(1, (int)Prefs(data)["GoogleSynced"]);

        var userId = Device(data, "userId");
        ForgetSignIn(data);
        using (var device = new HostSession(data))
        {
            // The next start signs back into the same userId without showing connecting text.
            Assert.DoesNotContain("ConnectingText", device.Run("wait 2", "show"));
            Assert.Equal(userId, Device(data, "userId"));
            // An invite sent to this userId from a new player appears as Star1 within 2 seconds.
            Play.Invite(backend, Play.OtherPlayer(backend, "Zed"), userId);
            Assert.Contains("[image] Star1", device.Run("wait 2", "show"));
            Assert.Contains("GoogleAccountSynced: \"" + Synced + "\"", Open(device, "GoogleAccountButton"));
            var desynced = device.Run("click DesyncGoogleAccountButton", "wait 1", "show");
            Assert.Contains("GoogleAccountSynced: \"" + NotSynced + "\"", desynced);
            // After desync, Sync is shown without the disabled suffix, which the trailing newline
            // in the match makes sure of.
            Assert.Contains("[button] SyncWithGoogleButton \"Sync\"\n", desynced);
        }
        Assert.False(player.Links.ContainsKey("GY"));
        // Desync clears GoogleSynced to 0 and sets PreventGoogleAutoSync to 1.
        Assert.Equal((0, 1), ((int)Prefs(data)["GoogleSynced"], (int)Prefs(data)["PreventGoogleAutoSync"]));
    }

    /// <summary>In this process: a host started for the test cannot be told that Play Games sign-in fails.</summary>
    [Fact]
    public void AFailedGoogleSignInShowsTheGooglePlayError()
    {
        // The static Play Games state is shared by the whole process, so it is signed out and set
        // to fail before the game starts here.
        PlayGamesPlatform.Instance.SignOut();
        PlayGamesPlatform.SignInSucceeds = false;
        try
        {
            using var game = LocalGame.InMainMenu();
            Open(game, "GoogleAccountButton");
            var failed = game.Run("click SyncWithGoogleButton", "wait 1", "show");
            Assert.Contains(Modal(ScriptLocalization.Google_play_error_title), failed);
            Assert.Contains("[button] SyncWithGoogleButton \"Sync\"\n", failed);
            // A failed sign-in must not leave GoogleSynced set to 1.
            Assert.NotEqual(1, PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.GoogleSynced));
        }
        finally
        {
            // As the other tests in this process found it: no platform active, sign-in succeeding.
            PlayGamesPlatform.SignInSucceeds = true;
            PlayGamesPlatform.DebugLogEnabled = false;
            UnityEngine.Social.Active = null;
        }
    }

    [Fact]
    public void ATwitchTokenLinksThePlayerTheNextStartSignsInWithItAndDesyncUnlinksIt()
    {
        using var backend = Play.Backend();
        var data = Play.NewDataFolder();
        using (var device = Play.InMainMenu(data))
        {
            Open(device, "TwitchAccountButton");
            // Asking for a token opens the authorize URL, and Sync stays disabled until a token is
            // typed.
            var token = device.Run("click GetTwitchTokenButton", "wait 0.5", "show");
            Assert.Contains("open url: https://api.twitch.tv/kraken/oauth2/authorize?", token);
            Assert.Contains("[button] TwitchSyncButton \"Sync\" (disabled)", token);

            // After syncing, the token field is gone and the synced glyph is shown.
            var synced = device.Run("type TwitchTokenInputField twitch-token", "wait 0.1", "click TwitchSyncButton", "wait 1", "show");
            Assert.Contains("TwitchAccountSynced: \"" + Synced + "\"", synced);
            Assert.DoesNotContain("TwitchTokenInputField", synced);
        }
        var playerId = Device(data, "userId");
        // The typed token is stored on the backend player as its TC link.
        Assert.Equal("twitch-token", backend.Server.PlayerById(playerId).Links["TC"]);

        ForgetSignIn(data);
        using (var device = new HostSession(data))
        {
            device.Run("wait 2");
            Assert.Equal(playerId, Device(data, "userId"));
            Open(device, "TwitchAccountButton");
            // Desync in the next session shows the not-synced glyph, removes the TC link and sets
            // TwitchSynced to 0.
            Assert.Contains("TwitchAccountSynced: \"" + NotSynced + "\"", device.Run("click DesyncTwitchAccountButton", "wait 1", "show"));
        }
        Assert.False(backend.Server.PlayerById(playerId).Links.ContainsKey("TC"));
        Assert.Equal(0, (int)Prefs(data)["TwitchSynced"]);
    }
}
