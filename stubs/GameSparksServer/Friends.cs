// A plain stand-in for the GameSparks backend (a game's server), written for this project from the
// game's requests. Friends: a request to a player found by display name, accepted or declined by
// that player, with the ScriptMessages friendRequestMessage / friendAcceptedMessage /
// friendDeclinedMessage to the player concerned.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameSparksServer
{
    internal class FriendRequest
    {
        public string Id;
        public Player From;
        public Player To;

        /// <summary>"pending", "accepted" (they are friends) or "declined".</summary>
        public string State;
    }

    public partial class GameSparksBackend
    {
        private readonly List<FriendRequest> _friendRequests = new List<FriendRequest>();

        /// <summary>friendsList: displayName and friendId of each friend; pendingList: the requests to this player, with requestId.</summary>
        private JsonObject GetPlayerFriends(Player player)
        {
            var friends = new JsonArray();
            var pending = new JsonArray();
            foreach (FriendRequest request in _friendRequests)
            {
                if (request.State == "accepted" && (request.From == player || request.To == player))
                {
                    Player friend = request.From == player ? request.To : request.From;
                    friends.Add(new JsonObject { ["displayName"] = friend.DisplayName ?? string.Empty, ["friendId"] = friend.Id });
                }
                else if (request.State == "pending" && request.To == player)
                {
                    pending.Add(new JsonObject
                    {
                        ["displayName"] = request.From.DisplayName ?? string.Empty,
                        ["friendId"] = request.From.Id,
                        ["requestId"] = request.Id
                    });
                }
            }
            return new JsonObject { ["scriptData"] = new JsonObject { ["friendsList"] = friends, ["pendingList"] = pending } };
        }

        /// <summary>Refused with an errorCode: player-not-found (also one's own name), player-accepted, player-pending, player-declined.</summary>
        private JsonObject RequestFriend(JsonObject request, Player player)
        {
            string name = Str(request, "displayName");
            Player to = name == null ? null : _players.Find(p => p != player && p.DisplayName == name);
            if (to == null)
            {
                return Error("errorCode", "player-not-found");
            }
            var between = _friendRequests.Where(r => (r.From == player && r.To == to) || (r.From == to && r.To == player)).ToList();
            if (between.Any(r => r.State == "accepted"))
            {
                return Error("errorCode", "player-accepted");
            }
            if (between.Any(r => r.State == "pending"))
            {
                return Error("errorCode", "player-pending");
            }
            if (between.Any(r => r.State == "declined" && r.From == player))
            {
                return Error("errorCode", "player-declined");
            }
            _friendRequests.Add(new FriendRequest { Id = NewId(), From = player, To = to, State = "pending" });
            Send(to, ".ScriptMessage", new JsonObject { ["extCode"] = "friendRequestMessage" });
            return new JsonObject();
        }

        /// <summary>A request that is not pending for this player answers scriptData.errorCode "invalid-request-id".</summary>
        private JsonObject AnswerFriendRequest(JsonObject request, Player player, bool accept)
        {
            string id = Str(request, "request_id");
            FriendRequest friendRequest = _friendRequests.Find(r => r.Id == id && r.To == player && r.State == "pending");
            if (friendRequest == null)
            {
                return new JsonObject { ["scriptData"] = new JsonObject { ["errorCode"] = "invalid-request-id" } };
            }
            friendRequest.State = accept ? "accepted" : "declined";
            Send(friendRequest.From, ".ScriptMessage", new JsonObject { ["extCode"] = accept ? "friendAcceptedMessage" : "friendDeclinedMessage" });
            return new JsonObject();
        }
    }
}
