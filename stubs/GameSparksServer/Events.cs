// A plain stand-in for the GameSparks backend (a game's server), written for this project from the
// game's requests. The cloud-code events (LogEventRequest / LogChallengeEventRequest by "eventKey",
// attributes as fields of their own), the player's own data (rank, cloud save, consents) and the
// leaderboards "sphighscore" (best score posted) and "mpwins" (duels won).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameSparksServer
{
    public partial class GameSparksBackend
    {
        private JsonObject LogEvent(JsonObject request, Player player)
        {
            string eventKey = Str(request, "eventKey");
            switch (eventKey)
            {
                case "PostSpHighscore":
                    return PostSpHighscore(request, player);
                case "SetPlayerRank":
                    return SetPlayerRank(request, player);
                case "CloudSave":
                    return KeepText(request, text => player.CloudSave = text);
                case "SaveGrantedConsents":
                    return KeepText(request, text => player.Consents = text);
                case "GetPlayerFriends":
                    return GetPlayerFriends(player);
                case "FriendRequest":
                    return RequestFriend(request, player);
                case "AcceptFriendRequest":
                    return AnswerFriendRequest(request, player, true);
                case "DeclineFriendRequest":
                    return AnswerFriendRequest(request, player, false);
                case "QuizTurnTaken":
                    return QuizTurnTaken(request, player);
                case "LeaveChallenge":
                    return LeaveChallenge(request, player);
            }
            Console.Error.WriteLine("GameSparks backend stand-in: no handling for event " + eventKey + ", answered with an empty success");
            return new JsonObject();
        }

        private JsonObject PostSpHighscore(JsonObject request, Player player)
        {
            long? score = Long(request, "highscore");
            if (score == null)
            {
                return Error("highscore", "REQUIRED");
            }
            if (player.Highscore == null || score > player.Highscore)
            {
                player.Highscore = score;
                player.HighscoreSequence = ++_sequence;
            }
            return new JsonObject();
        }

        private JsonObject SetPlayerRank(JsonObject request, Player player)
        {
            long? rank = Long(request, "rank");
            if (rank == null)
            {
                return Error("rank", "REQUIRED");
            }
            player.Rank = (int)rank;
            return new JsonObject();
        }

        /// <summary>The "data" attribute (a JSON text the game builds) is kept as it came.</summary>
        private static JsonObject KeepText(JsonObject request, Action<string> keep)
        {
            string data = Str(request, "data");
            if (data == null)
            {
                return Error("data", "REQUIRED");
            }
            keep(data);
            return new JsonObject();
        }

        /// <summary>A board's players, best first; an equal score reached earlier ranks higher.</summary>
        private List<Player> Ranking(string board)
        {
            if (board == "sphighscore")
            {
                return _players.Where(p => p.Highscore != null).OrderByDescending(p => p.Highscore).ThenBy(p => p.HighscoreSequence).ToList();
            }
            if (board == "mpwins")
            {
                return _players.Where(p => p.Wins > 0).OrderByDescending(p => p.Wins).ThenBy(p => p.WinsSequence).ToList();
            }
            return null;
        }

        /// <summary>An entry as the game reads it: rank, userName, userId and "highscore" or "win".</summary>
        private static JsonObject Entry(string board, Player player, int rank)
        {
            var entry = new JsonObject
            {
                ["rank"] = rank,
                ["userName"] = player.DisplayName ?? string.Empty,
                ["userId"] = player.Id
            };
            if (board == "sphighscore")
            {
                entry["highscore"] = player.Highscore;
            }
            else
            {
                entry["win"] = player.Wins;
            }
            return entry;
        }

        private JsonObject LeaderboardData(JsonObject request)
        {
            string board = Str(request, "leaderboardShortCode");
            List<Player> ranking = Ranking(board);
            if (ranking == null)
            {
                return Error("leaderboardShortCode", "INVALID");
            }
            int count = (int)Math.Min(Long(request, "entryCount") ?? 50, ranking.Count);
            var data = new JsonArray();
            for (int i = 0; i < count; i++)
            {
                data.Add(Entry(board, ranking[i], i + 1));
            }
            return new JsonObject { ["leaderboardShortCode"] = board, ["data"] = data };
        }

        /// <summary>The player's own entry on each board asked for, under the board's short code; none when not on it.</summary>
        private JsonObject LeaderboardEntries(JsonObject request, Player player)
        {
            var reply = new JsonObject();
            foreach (string board in Strings(request, "leaderboards"))
            {
                List<Player> ranking = Ranking(board);
                int index = ranking == null ? -1 : ranking.IndexOf(player);
                if (index >= 0)
                {
                    reply[board] = Entry(board, player, index + 1);
                }
            }
            return reply;
        }
    }
}
