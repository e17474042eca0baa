using System.Text.Json.Nodes;
using I2.Loc;
using Xunit;

public class FriendsTests
{
    private static HostSession InFriends(Play.OnlineBackend backend, string name)
    {
        var player = new HostSession(Play.RegisteredDevice(backend, name));
        player.Run("wait 2", "click MultiplayerButton", "wait 1", "click FriendsButton", "wait 1");
        return player;
    }

    private static string AddFriend(HostSession player, string name)
    {
        return player.Run("type FriendNameInputField " + name, "click AddFriendButton", "wait 1", "show");
    }

    [Fact]
    public void AFriendFoundByNameAcceptsAndTheyChallengeEachOther()
    {
        using var backend = Play.Backend();
        using var alice = InFriends(backend, "Alice");
        using var bobby = InFriends(backend, "Bobby");

        Assert.Contains("FriendErrorText: \"" + ScriptLocalization.Name_too_short + "\"", AddFriend(alice, "Bob"));
        Assert.Contains("FriendErrorText: \"" + ScriptLocalization.Friend_not_found + "\"", AddFriend(alice, "Nobody"));
        Assert.Contains("FriendErrorText: \"" + ScriptLocalization.Friend_not_found + "\"", AddFriend(alice, "Alice"));
        Assert.Contains("FriendErrorText: \"" + ScriptLocalization.Friend_success + "\"", AddFriend(alice, "Bobby"));
        Assert.Contains("FriendErrorText: \"" + ScriptLocalization.Friend_pending + "\"", AddFriend(alice, "Bobby"));

        var request = bobby.Run("wait 2", "show");
        Assert.Contains("FriendRequestCounter: \"+1\"", request);
        Assert.Contains("PendingFriendName: \"Alice\"", request);
        Assert.Contains("FriendName: \"Alice\"", bobby.Run("click AcceptFriendButton", "wait 2", "show"));
        Assert.Contains("FriendName: \"Bobby\"", alice.Run("wait 2", "show"));
        Assert.Contains("FriendErrorText: \"" + ScriptLocalization.Friend_already_friend + "\"", AddFriend(alice, "Bobby"));

        Assert.DoesNotContain("FriendsBackButton", alice.Run("click ChallengeFriendButton", "wait 2", "show"));
        Assert.Contains("ModalTitle: \"" + ScriptLocalization.Challenge_running_title + "\"", alice.Run("click FriendsButton", "wait 1", "click ChallengeFriendButton", "wait 1", "show"));
        Assert.Contains("ChallengerName: \"Alice\"", bobby.Run("wait 2", "click FriendsBackButton", "wait 1", "show"));
        var running = bobby.Run("click FriendsButton", "wait 1", "click ChallengeFriendButton", "wait 2", "show");
        Assert.Contains("OpponentName: \"Alice\"", running);
        Assert.DoesNotContain("ChallengerName", running);
    }

    [Fact]
    public void DeclinedRequestsGoAndOneHandledElsewhereShowsTheInvalidRequestModal()
    {
        using var backend = Play.Backend();
        using var alice = InFriends(backend, "Alice");
        using var bobby = InFriends(backend, "Bobby");
        AddFriend(alice, "Bobby");
        Assert.DoesNotContain("PendingFriendName", bobby.Run("wait 2", "click DeclineFriendButton", "wait 2", "show"));
        Assert.Contains("FriendErrorText: \"" + ScriptLocalization.Friend_declined + "\"", AddFriend(alice, "Bobby"));

        var zed = Play.OtherPlayer(backend, "Zed");
        Play.Request(backend, new JsonObject { ["@class"] = ".LogEventRequest", ["authToken"] = zed, ["eventKey"] = "FriendRequest", ["displayName"] = "Bobby" });
        bobby.Run("wait 2");
        var bobbyToken = Play.Device(bobby.DataFolder, "authToken");
        var pending = Play.Request(backend, new JsonObject { ["@class"] = ".LogEventRequest", ["authToken"] = bobbyToken, ["eventKey"] = "GetPlayerFriends" })["scriptData"]["pendingList"][0];
        Play.Request(backend, new JsonObject { ["@class"] = ".LogEventRequest", ["authToken"] = bobbyToken, ["eventKey"] = "AcceptFriendRequest", ["request_id"] = (string)pending["requestId"] });
        var invalid = bobby.Run("click AcceptFriendButton", "wait 2", "show");
        Assert.Contains("ModalTitle: \"" + ScriptLocalization.Error_handling_friend_request_title + "\"", invalid);
        Assert.DoesNotContain("PendingFriendName", invalid);
    }
}
