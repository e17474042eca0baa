// A plain stand-in for the GameSparks backend (a game's server), written for this project from the
// game's requests. Players and sign-in: by device id, by user name and password (locked after five
// wrong passwords in a row), by a linked Google Play / Twitch / Facebook account; user details,
// unlinking, and the daily login bonus that every sign-in reports.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameSparksServer
{
    internal class Player
    {
        public string Id;
        public string DisplayName;
        public string UserName;
        public string Password;
        public int FailedSignIns;
        public bool Locked;
        public int Rank;
        public string Consents;
        public string CloudSave;
        public DateTime? LastBonusDay;
        public int DaysInARow;
        public long? Highscore;
        public long HighscoreSequence;
        public long Wins;
        public long WinsSequence;
        public readonly HashSet<string> DeviceIds = new HashSet<string>();

        /// <summary>Linked accounts: system id ("GY", "TC", "FB") to the account there.</summary>
        public readonly Dictionary<string, string> Links = new Dictionary<string, string>();

        /// <summary>Messages waiting for the next poll.</summary>
        public readonly List<JsonObject> Messages = new List<JsonObject>();
    }

    public partial class GameSparksBackend
    {
        private const int WrongPasswordsBeforeLock = 5;

        /// <summary>The Google server auth code that stands for the one local Google account (stubs/GooglePlayGames).</summary>
        private const string LocalGoogleAuthCode = "local-auth-code";

        private JsonObject DeviceSignIn(JsonObject request)
        {
            string deviceId = Str(request, "deviceId");
            if (string.IsNullOrEmpty(deviceId))
            {
                return Error("deviceId", "REQUIRED");
            }
            Player player = _players.Find(p => p.DeviceIds.Contains(deviceId));
            bool created = player == null;
            if (created)
            {
                player = NewPlayer(null);
                player.DeviceIds.Add(deviceId);
            }
            return SignIn(player, created);
        }

        private JsonObject CredentialsSignIn(JsonObject request)
        {
            string userName = Str(request, "userName");
            Player player = userName == null ? null : _players.Find(p => p.UserName == userName && p.Password != null);
            if (player == null)
            {
                return Error("DETAILS", "UNRECOGNISED");
            }
            if (player.Locked)
            {
                return Error("DETAILS", "LOCKED");
            }
            if (Str(request, "password") != player.Password)
            {
                player.FailedSignIns++;
                player.Locked = player.FailedSignIns >= WrongPasswordsBeforeLock;
                return Error("DETAILS", player.Locked ? "LOCKED" : "UNRECOGNISED");
            }
            player.FailedSignIns = 0;
            return SignIn(player, false);
        }

        /// <summary>
        /// Google Play ("code"), Twitch and Facebook ("accessToken"): the player already linked to that
        /// account signs in (switchIfPossible); otherwise the account is linked to the signed-in player,
        /// or to a new player when there is none or doNotLinkToCurrentPlayer is set.
        /// </summary>
        private JsonObject ConnectSignIn(JsonObject request, Player current, string systemId)
        {
            string account;
            if (systemId == "GY")
            {
                account = Str(request, "code") == LocalGoogleAuthCode ? "local-google-account" : null;
                if (account == null)
                {
                    return Error("code", "NOTAUTHENTICATED");
                }
            }
            else
            {
                account = Str(request, "accessToken");
                if (string.IsNullOrEmpty(account))
                {
                    return Error("accessToken", "NOTAUTHENTICATED");
                }
            }

            Player linked = _players.Find(p => p.Links.TryGetValue(systemId, out string other) && other == account);
            if (linked != null)
            {
                if (current != null && current != linked && !Bool(request, "switchIfPossible"))
                {
                    return Error("accessToken", "ACCOUNT_ALREADY_LINKED");
                }
                return SignIn(linked, false);
            }
            bool created = current == null || Bool(request, "doNotLinkToCurrentPlayer");
            Player player = created ? NewPlayer(Str(request, "displayName")) : current;
            player.Links[systemId] = account;
            return SignIn(player, created);
        }

        private Player NewPlayer(string displayName)
        {
            var player = new Player { Id = NewId(), DisplayName = string.IsNullOrEmpty(displayName) ? null : displayName };
            _players.Add(player);
            return player;
        }

        /// <summary>A new auth token for the player, and the fields every sign-in answers.</summary>
        private JsonObject SignIn(Player player, bool created)
        {
            string token = NewId();
            _tokens[token] = player;
            JsonObject scriptData = LoginBonus(player);
            scriptData["playerData"] = player.CloudSave ?? "nosave";
            scriptData["pwset"] = player.UserName != null && player.Password != null;
            var reply = new JsonObject
            {
                ["authToken"] = token,
                ["userId"] = player.Id,
                ["newPlayer"] = created,
                ["scriptData"] = scriptData
            };
            if (player.DisplayName != null)
            {
                reply["displayName"] = player.DisplayName;
            }
            return reply;
        }

        /// <summary>
        /// A bonus day is a UTC calendar day of the server's clock. The first sign-in of a day gives the
        /// bonus and counts the streak (one more after a login day yesterday, else 1 and resetBonus);
        /// nextBonus is the milliseconds until the next UTC midnight.
        /// </summary>
        private JsonObject LoginBonus(Player player)
        {
            DateTime now = UtcNow();
            DateTime today = now.Date;
            bool bonus = player.LastBonusDay != today;
            bool reset = false;
            if (bonus)
            {
                if (player.LastBonusDay == today.AddDays(-1))
                {
                    player.DaysInARow++;
                }
                else
                {
                    player.DaysInARow = 1;
                    reset = true;
                }
                player.LastBonusDay = today;
            }
            return new JsonObject
            {
                ["daysInARow"] = player.DaysInARow,
                ["bonus"] = bonus,
                ["resetBonus"] = reset,
                ["nextBonus"] = (long)(today.AddDays(1) - now).TotalMilliseconds
            };
        }

        /// <summary>userName must be free; a new password needs the old one when the account has a password.</summary>
        private JsonObject ChangeUserDetails(JsonObject request, Player player)
        {
            string userName = Str(request, "userName");
            string displayName = Str(request, "displayName");
            string newPassword = Str(request, "newPassword");
            if (userName != null && _players.Exists(p => p != player && p.UserName == userName))
            {
                return Error("USERNAME", "TAKEN");
            }
            if (newPassword != null && player.Password != null && Str(request, "oldPassword") != player.Password)
            {
                return Error("DETAILS", "UNRECOGNISED");
            }
            player.UserName = userName ?? player.UserName;
            player.DisplayName = displayName ?? player.DisplayName;
            player.Password = newPassword ?? player.Password;
            return new JsonObject();
        }

        private JsonObject SocialDisconnect(JsonObject request, Player player)
        {
            string systemId = Str(request, "systemId");
            if (systemId == null || !player.Links.Remove(systemId))
            {
                return Error("systemId", "NOT_CONNECTED");
            }
            return new JsonObject();
        }
    }
}
