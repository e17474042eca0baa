// A plain stand-in for the GameSparks backend (a game's server), written for this project from the
// game's requests. The HTTP side: "GET ping" answers "ok", or "unknown" when the auth token it
// carries is not a sign-in the backend knows, "POST rs" answers one request object
// ("@class" e.g. ".LogEventRequest"), "POST messages" hands over the messages queued for the player
// of the auth token. Everything is kept in memory for the run, behind one lock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace GameSparksServer
{
    public partial class GameSparksBackend : IDisposable
    {
        /// <summary>Replies keep quotes and non-ASCII text readable (\u0022 would be valid too).</summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _basePath;
        private readonly Dictionary<string, Player> _tokens = new Dictionary<string, Player>();
        private readonly List<Player> _players = new List<Player>();

        /// <summary>Counts up to order what happened first (leaderboard ties).</summary>
        private long _sequence;

        /// <param name="url">The address to listen at, e.g. "http://127.0.0.1:5180/"; loopback only.</param>
        public GameSparksBackend(string url)
        {
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            var uri = new Uri(url);
            if (!uri.IsLoopback)
            {
                throw new ArgumentException("The backend stand-in listens on loopback only, not at " + url);
            }
            Url = url;
            _basePath = uri.AbsolutePath;
            _listener.Prefixes.Add(url);
        }

        public string Url { get; }

        /// <summary>The server's clock in UTC (login-bonus days, challenge expiry); tests replace it to move days.</summary>
        public Func<DateTime> Now { get; set; } = () => DateTime.UtcNow;

        /// <summary>The version of the country data that duels need (the setting QUIZDATA_VERSION; 1 is the data the game ships).</summary>
        public int CountryDataVersion { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("QUIZDATA_VERSION"), out var version) ? version : 1;

        /// <summary>For tests: what the backend keeps of a player.</summary>
        internal Player PlayerById(string id)
        {
            lock (_lock)
            {
                return _players.Find(p => p.Id == id);
            }
        }

        /// <summary>For tests: queues a message as it is, its messageId included, as a backend may deliver one twice.</summary>
        internal void QueueMessage(string userId, JsonObject message)
        {
            lock (_lock)
            {
                _players.Find(p => p.Id == userId).Messages.Add(message);
            }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
        }

        public void Dispose()
        {
            Stop();
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                string method = context.Request.HttpMethod;
                string path = context.Request.Url.AbsolutePath;
                path = path.StartsWith(_basePath) ? path.Substring(_basePath.Length) : path;
                if (method == "GET" && path == "ping")
                {
                    string token = context.Request.QueryString["authToken"];
                    bool known;
                    lock (_lock)
                    {
                        known = token == null || _tokens.ContainsKey(token);
                    }
                    Write(context, 200, "text/plain", known ? "ok" : "unknown");
                }
                else if (method == "POST" && (path == "rs" || path == "messages"))
                {
                    JsonObject request;
                    try
                    {
                        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        {
                            request = JsonNode.Parse(reader.ReadToEnd()) as JsonObject;
                        }
                    }
                    catch (JsonException)
                    {
                        request = null;
                    }
                    if (request == null)
                    {
                        Write(context, 400, "application/json", Error("request", "INVALID").ToJsonString());
                        return;
                    }
                    JsonObject reply = path == "rs" ? Handle(request) : Messages(request);
                    Write(context, 200, "application/json", reply.ToJsonString(JsonOptions));
                }
                else
                {
                    Write(context, 404, "text/plain", "not found");
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try
                {
                    context.Response.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        private static void Write(HttpListenerContext context, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>The messages queued for the player of the auth token, removed once handed over.</summary>
        private JsonObject Messages(JsonObject request)
        {
            lock (_lock)
            {
                ExpireChallenges();
                Player player = SignedInPlayer(request);
                if (player == null)
                {
                    return Error("authentication", "NOTAUTHORIZED");
                }
                var messages = new JsonArray(player.Messages.ToArray<JsonNode>());
                player.Messages.Clear();
                return new JsonObject { ["messages"] = messages };
            }
        }

        /// <summary>One request: the reply has the matching response class and, on failure, an "error" object.</summary>
        private JsonObject Handle(JsonObject request)
        {
            string requestClass = Str(request, "@class") ?? string.Empty;
            JsonObject reply;
            lock (_lock)
            {
                ExpireChallenges();
                reply = Dispatch(requestClass, request, SignedInPlayer(request));
            }
            reply["@class"] = SignIns.Contains(requestClass) ? ".AuthenticationResponse" : ResponseClass(requestClass);
            return reply;
        }

        private static readonly string[] SignIns =
        {
            ".DeviceAuthenticationRequest", ".AuthenticationRequest", ".GooglePlayConnectRequest", ".TwitchConnectRequest", ".FacebookConnectRequest"
        };

        private JsonObject Dispatch(string requestClass, JsonObject request, Player player)
        {
            switch (requestClass)
            {
                case ".DeviceAuthenticationRequest":
                    return DeviceSignIn(request);
                case ".AuthenticationRequest":
                    return CredentialsSignIn(request);
                case ".GooglePlayConnectRequest":
                    return ConnectSignIn(request, player, "GY");
                case ".TwitchConnectRequest":
                    return ConnectSignIn(request, player, "TC");
                case ".FacebookConnectRequest":
                    return ConnectSignIn(request, player, "FB");
            }
            if (player == null)
            {
                return Error("authentication", "NOTAUTHORIZED");
            }
            switch (requestClass)
            {
                case ".ChangeUserDetailsRequest":
                    return ChangeUserDetails(request, player);
                case ".SocialDisconnectRequest":
                    return SocialDisconnect(request, player);
                case ".LogEventRequest":
                case ".LogChallengeEventRequest":
                    return LogEvent(request, player);
                case ".LeaderboardDataRequest":
                    return LeaderboardData(request);
                case ".GetLeaderboardEntriesRequest":
                    return LeaderboardEntries(request, player);
                case ".CreateChallengeRequest":
                    return CreateChallenge(request, player);
                case ".FindChallengeRequest":
                    return FindChallenge(request, player);
                case ".JoinChallengeRequest":
                    return JoinChallenge(request, player);
                case ".AcceptChallengeRequest":
                    return AcceptChallenge(request, player);
                case ".DeclineChallengeRequest":
                    return DeclineChallenge(request, player);
                case ".WithdrawChallengeRequest":
                    return WithdrawChallenge(request, player);
                case ".GetChallengeRequest":
                    return GetChallenge(request);
                case ".ListChallengeRequest":
                    return ListChallenge(request, player);
            }
            Console.Error.WriteLine("GameSparks backend stand-in: no handling for " + requestClass + ", answered with an empty success");
            return new JsonObject();
        }

        private static string ResponseClass(string requestClass)
        {
            return requestClass.EndsWith("Request") ? requestClass.Substring(0, requestClass.Length - "Request".Length) + "Response" : requestClass;
        }

        private Player SignedInPlayer(JsonObject request)
        {
            string token = Str(request, "authToken");
            return token != null && _tokens.TryGetValue(token, out Player player) ? player : null;
        }

        /// <summary>Queues a message ("@class" e.g. ".ScriptMessage") with a new "messageId" for the player's next poll.</summary>
        private static void Send(Player to, string messageClass, JsonObject fields)
        {
            fields["@class"] = messageClass;
            fields["messageId"] = NewId();
            to.Messages.Add(fields);
        }

        private DateTime UtcNow()
        {
            DateTime now = Now();
            return now.Kind == DateTimeKind.Local ? now.ToUniversalTime() : DateTime.SpecifyKind(now, DateTimeKind.Utc);
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static JsonObject Error(string key, string value)
        {
            return new JsonObject { ["error"] = new JsonObject { [key] = value } };
        }

        private static string Str(JsonObject json, string key)
        {
            return json?[key] is JsonValue value && value.TryGetValue(out string text) ? text : null;
        }

        /// <summary>A whole number sent as a JSON number or as text; null when missing.</summary>
        private static long? Long(JsonObject json, string key)
        {
            if (json?[key] is JsonValue value)
            {
                if (value.GetValueKind() == JsonValueKind.Number && double.TryParse(value.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    return (long)number;
                }
                if (value.TryGetValue(out string text) && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long whole))
                {
                    return whole;
                }
            }
            return null;
        }

        private static bool Bool(JsonObject json, string key)
        {
            return json?[key] is JsonValue value && value.GetValueKind() == JsonValueKind.True;
        }

        private static List<string> Strings(JsonObject json, string key)
        {
            var list = new List<string>();
            if (json?[key] is JsonArray array)
            {
                foreach (JsonNode item in array)
                {
                    if (item is JsonValue value && value.TryGetValue(out string text))
                    {
                        list.Add(text);
                    }
                }
            }
            return list;
        }
    }
}
