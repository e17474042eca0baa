// A plain stand-in for the GameSparks backend (a game's server), written for this project from the
// game's requests. Challenges: two-player duels (short code "duel"), public ones found and joined for
// random matchmaking or issued to a player; turns by the QuizTurnTaken event, which stores the
// match JSON, passes the turn and, when round 7 is reached, decides the winner from the answers;
// LeaveChallenge gives the duel to the opponent. Each change queues the challenge messages for the
// players it concerns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameSparksServer
{
    internal class Challenge
    {
        public string Id;
        public string ShortCode;
        public string AccessType;
        public Player Challenger;

        /// <summary>The invited player, or the one who joined; empty while a public duel waits.</summary>
        public readonly List<Player> Challenged = new List<Player>();

        /// <summary>ISSUED, RUNNING, COMPLETE, DECLINED, WITHDRAWN or EXPIRED.</summary>
        public string State;
        public Player NextPlayer;

        /// <summary>The match JSON that the last turn stored.</summary>
        public string GameData;

        /// <summary>The winner's id, or "GAME_DRAWN".</summary>
        public string Winner;

        /// <summary>When an ISSUED duel expires and when a RUNNING one ends; null for never.</summary>
        public DateTime? ExpiryTime;
        public DateTime? EndTime;

        public List<Player> Players
        {
            get { return new[] { Challenger }.Concat(Challenged).ToList(); }
        }

        public Player Opponent(Player player)
        {
            return player == Challenger ? Challenged.FirstOrDefault() : Challenger;
        }
    }

    public partial class GameSparksBackend
    {
        private readonly List<Challenge> _challenges = new List<Challenge>();

        /// <summary>The challenge as replies and messages carry it.</summary>
        private static JsonObject ChallengeJson(Challenge challenge)
        {
            var scriptData = new JsonObject { ["challengerRank"] = challenge.Challenger.Rank };
            if (challenge.Challenged.Count > 0)
            {
                scriptData["challengedRank"] = challenge.Challenged[0].Rank;
            }
            if (challenge.GameData != null)
            {
                scriptData["gameData"] = challenge.GameData;
            }
            if (challenge.Winner != null)
            {
                scriptData["winner"] = challenge.Winner;
            }
            var json = new JsonObject
            {
                ["challengeId"] = challenge.Id,
                ["shortCode"] = challenge.ShortCode,
                ["accessType"] = challenge.AccessType,
                ["state"] = challenge.State,
                ["challenger"] = PlayerDetail(challenge.Challenger),
                ["challenged"] = new JsonArray(challenge.Challenged.Select(player => (JsonNode)PlayerDetail(player)).ToArray()),
                ["scriptData"] = scriptData
            };
            if (challenge.NextPlayer != null)
            {
                json["nextPlayer"] = challenge.NextPlayer.Id;
            }
            return json;
        }

        private static JsonObject PlayerDetail(Player player)
        {
            return new JsonObject { ["id"] = player.Id, ["name"] = player.DisplayName ?? string.Empty };
        }

        private static void SendChallenge(Challenge challenge, Player to, string messageClass)
        {
            Send(to, messageClass, new JsonObject { ["challenge"] = ChallengeJson(challenge) });
        }

        private Challenge FindById(string id)
        {
            return id == null ? null : _challenges.Find(c => c.Id == id);
        }

        private static JsonObject InvalidChallenge()
        {
            return Error("challengeInstanceId", "INVALID");
        }

        /// <summary>ISSUED duels past their expiry time and RUNNING ones past their end time expire.</summary>
        private void ExpireChallenges()
        {
            DateTime now = UtcNow();
            foreach (Challenge challenge in _challenges)
            {
                DateTime? limit = challenge.State == "ISSUED" ? challenge.ExpiryTime : challenge.State == "RUNNING" ? challenge.EndTime : null;
                if (limit != null && now >= limit)
                {
                    challenge.State = "EXPIRED";
                    challenge.NextPlayer = null;
                    foreach (Player player in challenge.Players)
                    {
                        SendChallenge(challenge, player, ".ChallengeExpiredMessage");
                    }
                }
            }
        }

        /// <summary>A public duel, or one issued to the player in usersToChallenge (ChallengeIssuedMessage to them).</summary>
        private JsonObject CreateChallenge(JsonObject request, Player player)
        {
            string shortCode = Str(request, "challengeShortCode");
            if (shortCode != "duel")
            {
                return Error("challengeShortCode", "INVALID");
            }
            var challenge = new Challenge
            {
                Id = NewId(),
                ShortCode = shortCode,
                AccessType = Str(request, "accessType") ?? "PUBLIC",
                Challenger = player,
                State = "ISSUED",
                ExpiryTime = Time(request, "expiryTime"),
                EndTime = Time(request, "endTime")
            };
            foreach (string id in Strings(request, "usersToChallenge"))
            {
                Player invited = _players.Find(p => p.Id == id);
                if (invited == null || invited == player || challenge.Challenged.Count > 0)
                {
                    return Error("usersToChallenge", "INVALID");
                }
                challenge.Challenged.Add(invited);
            }
            _challenges.Add(challenge);
            foreach (Player invited in challenge.Challenged)
            {
                SendChallenge(challenge, invited, ".ChallengeIssuedMessage");
            }
            return new JsonObject { ["challengeInstanceId"] = challenge.Id };
        }

        /// <summary>Public duels of other players still waiting for an opponent, oldest first.</summary>
        private JsonObject FindChallenge(JsonObject request, Player player)
        {
            string accessType = Str(request, "accessType") ?? "PUBLIC";
            string shortCode = Str(request, "shortCode");
            int count = (int)(Long(request, "count") ?? 50);
            var found = _challenges
                .Where(c => c.State == "ISSUED" && c.AccessType == accessType && (shortCode == null || c.ShortCode == shortCode))
                .Where(c => c.Challenger != player && c.Challenged.Count == 0)
                .Take(count)
                .Select(c => (JsonNode)ChallengeJson(c));
            return new JsonObject { ["challengeInstances"] = new JsonArray(found.ToArray()) };
        }

        /// <summary>Joining a waiting public duel fills it, so it starts.</summary>
        private JsonObject JoinChallenge(JsonObject request, Player player)
        {
            Challenge challenge = FindById(Str(request, "challengeInstanceId"));
            if (challenge == null)
            {
                return InvalidChallenge();
            }
            bool joinable = challenge.State == "ISSUED" && challenge.AccessType == "PUBLIC" && challenge.Challenger != player && challenge.Challenged.Count == 0;
            if (joinable)
            {
                challenge.Challenged.Add(player);
                StartChallenge(challenge);
            }
            return new JsonObject { ["joined"] = joinable };
        }

        private JsonObject AcceptChallenge(JsonObject request, Player player)
        {
            Challenge challenge = FindById(Str(request, "challengeInstanceId"));
            if (challenge == null || challenge.State != "ISSUED" || !challenge.Challenged.Contains(player))
            {
                return InvalidChallenge();
            }
            StartChallenge(challenge);
            return new JsonObject { ["challengeInstanceId"] = challenge.Id };
        }

        private JsonObject DeclineChallenge(JsonObject request, Player player)
        {
            Challenge challenge = FindById(Str(request, "challengeInstanceId"));
            if (challenge == null || challenge.State != "ISSUED" || !challenge.Challenged.Contains(player))
            {
                return InvalidChallenge();
            }
            Decline(challenge);
            return new JsonObject { ["challengeInstanceId"] = challenge.Id };
        }

        private JsonObject WithdrawChallenge(JsonObject request, Player player)
        {
            Challenge challenge = FindById(Str(request, "challengeInstanceId"));
            if (challenge == null || challenge.State != "ISSUED" || challenge.Challenger != player)
            {
                return InvalidChallenge();
            }
            challenge.State = "WITHDRAWN";
            return new JsonObject { ["challengeInstanceId"] = challenge.Id };
        }

        private JsonObject GetChallenge(JsonObject request)
        {
            Challenge challenge = FindById(Str(request, "challengeInstanceId"));
            if (challenge == null)
            {
                return InvalidChallenge();
            }
            return new JsonObject { ["challenge"] = ChallengeJson(challenge) };
        }

        /// <summary>
        /// The player's duels in the states asked for: "ISSUED" the waiting ones the player issued,
        /// "RECEIVED" the waiting ones issued to the player, any other state the duels the player is in.
        /// </summary>
        private JsonObject ListChallenge(JsonObject request, Player player)
        {
            string shortCode = Str(request, "shortCode");
            List<string> states = Strings(request, "states");
            var listed = _challenges
                .Where(c => shortCode == null || c.ShortCode == shortCode)
                .Where(c => c.Players.Contains(player))
                .Where(c => states.Count == 0 || states.Any(state => InListState(c, player, state)))
                .Select(c => (JsonNode)ChallengeJson(c));
            // The version of the country data that duels need goes with the list the game boots with.
            return new JsonObject
            {
                ["challengeInstances"] = new JsonArray(listed.ToArray()),
                ["scriptData"] = new JsonObject { ["countryVersion"] = CountryDataVersion }
            };
        }

        private static bool InListState(Challenge challenge, Player player, string state)
        {
            switch (state)
            {
                case "ISSUED":
                    return challenge.State == "ISSUED" && challenge.Challenger == player;
                case "RECEIVED":
                    return challenge.State == "ISSUED" && challenge.Challenged.Contains(player);
                default:
                    return challenge.State == state;
            }
        }

        /// <summary>RUNNING with the challenger to play first; ChallengeStartedMessage to both.</summary>
        private void StartChallenge(Challenge challenge)
        {
            challenge.State = "RUNNING";
            challenge.NextPlayer = challenge.Challenger;
            foreach (Player player in challenge.Players)
            {
                SendChallenge(challenge, player, ".ChallengeStartedMessage");
            }
        }

        private void Decline(Challenge challenge)
        {
            challenge.State = "DECLINED";
            SendChallenge(challenge, challenge.Challenger, ".ChallengeDeclinedMessage");
        }

        /// <summary>COMPLETE with a winner (a win on "mpwins"; Won to them, Lost to the other) or drawn (Drawn to both).</summary>
        private void CompleteChallenge(Challenge challenge, Player winner)
        {
            challenge.State = "COMPLETE";
            challenge.NextPlayer = null;
            challenge.Winner = winner == null ? "GAME_DRAWN" : winner.Id;
            if (winner != null)
            {
                winner.Wins++;
                winner.WinsSequence = ++_sequence;
            }
            foreach (Player player in challenge.Players)
            {
                SendChallenge(challenge, player, winner == null ? ".ChallengeDrawnMessage" : player == winner ? ".ChallengeWonMessage" : ".ChallengeLostMessage");
            }
        }

        /// <summary>
        /// The player whose turn it is stores the match JSON ("gameData"). Before round 7 the turn passes
        /// to the opponent (ChallengeTurnTakenMessage to both); at "r" 7 (or "gameState" 1) the duel ends
        /// and the player with more correct answers (1 in "p1a" for player "p1", in "p2a" for the
        /// other) wins.
        /// </summary>
        private JsonObject QuizTurnTaken(JsonObject request, Player player)
        {
            Challenge challenge = FindById(Str(request, "challengeInstanceId") ?? Str(request, "challengeId"));
            if (challenge == null || challenge.State != "RUNNING" || !challenge.Players.Contains(player))
            {
                return InvalidChallenge();
            }
            if (challenge.NextPlayer != player)
            {
                return Error("challengeInstanceId", "NOT_YOUR_TURN");
            }
            string gameData = Str(request, "gameData");
            JsonObject match = ParseObject(gameData);
            Player playerOne = challenge.Players.Find(p => p.Id == Str(match, "p1"));
            if (match == null || playerOne == null)
            {
                return Error("gameData", "INVALID");
            }
            challenge.GameData = gameData;
            if ((Long(match, "r") ?? 0) < 7 && Long(request, "gameState") != 1)
            {
                challenge.NextPlayer = challenge.Opponent(player);
                foreach (Player each in challenge.Players)
                {
                    SendChallenge(challenge, each, ".ChallengeTurnTakenMessage");
                }
                return new JsonObject();
            }
            int playerOneScore = CorrectAnswers(match["p1a"]);
            int playerTwoScore = CorrectAnswers(match["p2a"]);
            Player winner = playerOneScore > playerTwoScore ? playerOne : playerTwoScore > playerOneScore ? challenge.Opponent(playerOne) : null;
            CompleteChallenge(challenge, winner);
            return new JsonObject();
        }

        /// <summary>A running duel is won by the opponent; a waiting one is withdrawn (own) or declined (issued to the player).</summary>
        private JsonObject LeaveChallenge(JsonObject request, Player player)
        {
            Challenge challenge = FindById(Str(request, "challenge") ?? Str(request, "challengeInstanceId"));
            if (challenge == null || !challenge.Players.Contains(player))
            {
                return Error("challenge", "INVALID");
            }
            if (challenge.State == "RUNNING")
            {
                CompleteChallenge(challenge, challenge.Opponent(player));
            }
            else if (challenge.State == "ISSUED" && challenge.Challenger == player)
            {
                challenge.State = "WITHDRAWN";
            }
            else if (challenge.State == "ISSUED")
            {
                Decline(challenge);
            }
            else
            {
                return Error("challenge", "INVALID");
            }
            return new JsonObject();
        }

        private static int CorrectAnswers(JsonNode answers)
        {
            return answers is JsonArray array ? array.Count(answer => answer is JsonValue value && value.GetValueKind() == JsonValueKind.Number && value.ToJsonString() == "1") : 0;
        }

        private static JsonObject ParseObject(string text)
        {
            try
            {
                return text == null ? null : JsonNode.Parse(text) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>A time the client sends as "yyyy-MM-ddTHH:mm:ssZ"; null when missing.</summary>
        private static DateTime? Time(JsonObject request, string key)
        {
            string text = Str(request, key);
            if (text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime time))
            {
                return time;
            }
            return null;
        }
    }
}
