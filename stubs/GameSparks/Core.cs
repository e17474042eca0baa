// Stand-in for the GameSparks client SDK (GameSparks.Core), written for this project from its
// callers in src/. Requests, replies and messages are JSON objects (System.Text.Json) sent over
// HTTP to the backend stand-in (stubs/GameSparksServer) at the address of the setting
// GAMESPARKS_URL: "ping" tells whether it is reachable, "rs" answers a request, "messages" hands
// over the player's queued messages (polled once a second of game time). Without a reachable
// backend GS.Available stays false, as on a device without network. The device id, auth token and
// user id are kept in the data folder (gamesparks.json), so a sign-in holds across restarts while
// the backend knows it; one that the backend has forgotten is dropped at the ping.
// Callbacks and message listeners run on the engine's main thread at the start of a frame
// (UnityEngine.Engine.FrameStart); the frame loop waits for a request in flight.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        /// <summary>Simulated seconds between two checks for the backend while it is unreachable.</summary>
        private const float ReconnectSeconds = 5f;

        private const float PollSeconds = 1f;

        private static readonly ConcurrentQueue<Action> MainThreadQueue = new ConcurrentQueue<Action>();
        private static readonly List<KeyValuePair<JsonObject, Action<JsonObject>>> DurableQueue = new List<KeyValuePair<JsonObject, Action<JsonObject>>>();
        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static volatile bool _available;
        private static float _nextPing;
        private static float _nextPoll;
        private static string _deviceFolder;
        private static JsonObject _device;

        static GS()
        {
            Engine.FrameStart += RunMainThreadQueue;
        }

        /// <summary>Fires on the main thread each time the backend becomes reachable (true) or is lost (false).</summary>
        public static event Action<bool> GameSparksAvailable;

        /// <summary>True while the backend is reachable.</summary>
        public static bool Available
        {
            get { return _available; }
        }

        /// <summary>True while the backend is reachable and this device holds a sign-in.</summary>
        public static bool Authenticated
        {
            get { return _available && Device["authToken"] != null; }
        }

        public static GSPlatformInfo GSPlatform { get; } = new GSPlatformInfo();

        /// <summary>The backend's address: the setting GAMESPARKS_URL.</summary>
        private static string Url
        {
            get { return Environment.GetEnvironmentVariable("GAMESPARKS_URL") ?? "http://127.0.0.1:5180/"; }
        }

        /// <summary>This device's id and sign-in, kept in the data folder.</summary>
        internal static JsonObject Device
        {
            get
            {
                if (_deviceFolder != Engine.DataFolder)
                {
                    _deviceFolder = Engine.DataFolder;
                    var file = Path.Combine(_deviceFolder, "gamesparks.json");
                    _device = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject { ["deviceId"] = Guid.NewGuid().ToString("N") };
                }
                return _device;
            }
        }

        /// <summary>
        /// The one way out for every request (serialized, with "@class"). While the backend is not
        /// reachable a durable request waits until it is, any other is answered with a timeout
        /// error. replyHandler may be called on any thread.
        /// </summary>
        internal static void Dispatch(JsonObject request, Action<JsonObject> replyHandler)
        {
            var durable = request["durable"] is JsonValue value && value.GetValueKind() == JsonValueKind.True;
            if (!_available)
            {
                if (durable)
                {
                    lock (DurableQueue)
                    {
                        DurableQueue.Add(new KeyValuePair<JsonObject, Action<JsonObject>>(request, replyHandler));
                    }
                    return;
                }
                replyHandler(TimeoutReply());
                return;
            }

            request["deviceId"] = (string)Device["deviceId"];
            request["authToken"] = (string)Device["authToken"];
            var timeout = request["maxResponseTimeInMillis"] is JsonValue millis ? millis.GetValue<long>() : 15000;
            Post("rs", request, timeout, reply =>
            {
                if (reply == null && durable)
                {
                    Dispatch(request, replyHandler);
                    return;
                }
                if (reply != null && reply["authToken"] != null)
                {
                    SignedIn(reply);
                }
                else if (reply?["error"]?["authentication"] != null)
                {
                    // The backend no longer knows this sign-in: the device has to sign in again.
                    SignedOut();
                }
                replyHandler(reply ?? TimeoutReply());
            });
        }

        /// <summary>The backend became reachable or was lost. Queued durable requests go out again.</summary>
        internal static void SetAvailable(bool available)
        {
            if (_available == available)
            {
                return;
            }
            _available = available;
            RunOnMainThread(() => GameSparksAvailable?.Invoke(available));
            if (available)
            {
                List<KeyValuePair<JsonObject, Action<JsonObject>>> queued;
                lock (DurableQueue)
                {
                    queued = new List<KeyValuePair<JsonObject, Action<JsonObject>>>(DurableQueue);
                    DurableQueue.Clear();
                }
                foreach (var entry in queued)
                {
                    Dispatch(entry.Key, entry.Value);
                }
            }
        }

        /// <summary>A message from the backend ("@class" e.g. ".ChallengeIssuedMessage") for its listeners.</summary>
        internal static void ReceiveMessage(JsonObject message)
        {
            RunOnMainThread(() => GSMessage.Deliver(new GSData(message)));
        }

        internal static void RunOnMainThread(Action action)
        {
            MainThreadQueue.Enqueue(action);
        }

        private static JsonObject TimeoutReply()
        {
            return new JsonObject { ["error"] = new JsonObject { ["error"] = "timeout" } };
        }

        /// <summary>A sign-in reply: its token and player are kept for the next start.</summary>
        private static void SignedIn(JsonObject reply)
        {
            Device["authToken"] = (string)reply["authToken"];
            Device["userId"] = (string)reply["userId"];
            SaveDevice();
        }

        /// <summary>A sign-in that the backend does not know is dropped, here and in the data folder.</summary>
        private static void SignedOut()
        {
            Device.Remove("authToken");
            Device.Remove("userId");
            SaveDevice();
        }

        private static void SaveDevice()
        {
            Directory.CreateDirectory(_deviceFolder);
            File.WriteAllText(Path.Combine(_deviceFolder, "gamesparks.json"), Device.ToJsonString());
        }

        /// <summary>
        /// Sends in the background; the frame loop waits for it. onReply gets null when the backend
        /// cannot be reached (then it counts as lost) or does not answer in time.
        /// </summary>
        private static void Post(string path, JsonObject body, long timeoutMillis, Action<JsonObject> onReply)
        {
            Engine.RequestStarted();
            Task.Run(async () =>
            {
                JsonObject reply = null;
                try
                {
                    using (var cancel = new CancellationTokenSource(TimeSpan.FromMilliseconds(timeoutMillis)))
                    {
                        var content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
                        var response = await Client.PostAsync(Url + path, content, cancel.Token);
                        reply = JsonNode.Parse(await response.Content.ReadAsStringAsync()).AsObject();
                    }
                }
                catch (HttpRequestException)
                {
                    SetAvailable(false);
                }
                catch (Exception)
                {
                    // No answer in time, or none that can be read: the request timed out.
                }
                try
                {
                    onReply(reply);
                }
                finally
                {
                    Engine.RequestEnded();
                }
            });
        }

        /// <summary>Checks for the backend, polls the messages, then runs what was queued before this frame started.</summary>
        private static void RunMainThreadQueue()
        {
            if (!_available && Engine.Time >= _nextPing)
            {
                _nextPing = Engine.Time + ReconnectSeconds;
                Ping();
            }
            if (Authenticated && Engine.Time >= _nextPoll)
            {
                _nextPoll = Engine.Time + PollSeconds;
                Post("messages", new JsonObject { ["authToken"] = (string)Device["authToken"] }, 15000, reply =>
                {
                    foreach (var message in (reply?["messages"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    {
                        ReceiveMessage(message);
                    }
                });
            }

            int count = MainThreadQueue.Count;
            for (int i = 0; i < count && MainThreadQueue.TryDequeue(out var action); i++)
            {
                Engine.Guard(action);
            }
        }

        private static void Ping()
        {
            Engine.RequestStarted();
            Task.Run(async () =>
            {
                try
                {
                    using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                    {
                        // The ping carries the stored sign-in; "unknown" means the backend has forgotten it.
                        var token = (string)Device["authToken"];
                        var response = await Client.GetAsync(Url + "ping" + (token == null ? string.Empty : "?authToken=" + Uri.EscapeDataString(token)), cancel.Token);
                        if (response.IsSuccessStatusCode && await response.Content.ReadAsStringAsync(cancel.Token) == "unknown")
                        {
                            SignedOut();
                        }
                        SetAvailable(response.IsSuccessStatusCode);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Engine.RequestEnded();
                }
            });
        }
    }

    public class GSPlatformInfo
    {
        /// <summary>The signed-in player's id, null before a successful sign-in on this device.</summary>
        public string UserId
        {
            get { return (string)GS.Device["userId"]; }
        }
    }

    /// <summary>Read access to one JSON object. A missing key, or a value of another type, reads as null.</summary>
    public class GSData
    {
        internal GSData(JsonObject json)
        {
            Json = json;
        }

        internal JsonObject Json { get; }

        public bool ContainsKey(string key)
        {
            return Json.ContainsKey(key);
        }

        public string GetString(string key)
        {
            return Json[key] is JsonValue value && value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : null;
        }

        public int? GetInt(string key)
        {
            return (int?)GetDouble(key);
        }

        public double? GetDouble(string key)
        {
            if (Json[key] is JsonValue value && value.GetValueKind() == JsonValueKind.Number)
            {
                return double.Parse(value.ToJsonString(), CultureInfo.InvariantCulture);
            }
            return null;
        }

        public bool? GetBoolean(string key)
        {
            if (Json[key] is JsonValue value)
            {
                switch (value.GetValueKind())
                {
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                }
            }
            return null;
        }

        public GSData GetGSData(string key)
        {
            return Json[key] is JsonObject json ? new GSData(json) : null;
        }

        public List<GSData> GetGSDataList(string key)
        {
            if (Json[key] is JsonArray array)
            {
                return array.Select(item => item is JsonObject json ? new GSData(json) : null).ToList();
            }
            return null;
        }
    }

    /// <summary>The typed entries of a JSON array; a missing array is empty.</summary>
    public class GSEnumerable<T> : IEnumerable<T>
    {
        private readonly List<T> _items;

        internal GSEnumerable(List<GSData> list, Func<GSData, T> convert)
        {
            _items = list == null ? new List<T>() : list.Where(data => data != null).Select(convert).ToList();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A reply (or message) from the backend: the whole JSON object and the parts every reply has.</summary>
    public abstract class GSTypedResponse
    {
        protected GSTypedResponse(GSData data)
        {
            BaseData = data;
        }

        public GSData BaseData { get; }

        public bool HasErrors
        {
            get { return Errors != null; }
        }

        /// <summary>The "error" object, e.g. {"DETAILS":"UNRECOGNISED"}; null without errors.</summary>
        public GSData Errors
        {
            get { return BaseData.GetGSData("error"); }
        }

        public GSData ScriptData
        {
            get { return BaseData.GetGSData("scriptData"); }
        }

        public string JSONString
        {
            get { return BaseData.Json.ToJsonString(); }
        }

        internal static T Wrap<T>(GSData data, Func<GSData, T> make) where T : class
        {
            return data == null ? null : make(data);
        }
    }

    /// <summary>A challenge as replies and messages carry it; each of them has its own nested _Challenge type.</summary>
    public abstract class GSChallenge
    {
        private readonly GSData _data;

        protected GSChallenge(GSData data)
        {
            _data = data;
        }

        public string ChallengeId
        {
            get { return _data.GetString("challengeId"); }
        }

        /// <summary>"ISSUED", "RUNNING", "COMPLETE", ...</summary>
        public string State
        {
            get { return _data.GetString("state"); }
        }

        public string NextPlayer
        {
            get { return _data.GetString("nextPlayer"); }
        }

        public _PlayerDetail Challenger
        {
            get { return GSTypedResponse.Wrap(_data.GetGSData("challenger"), data => new _PlayerDetail(data)); }
        }

        public GSEnumerable<_PlayerDetail> Challenged
        {
            get { return new GSEnumerable<_PlayerDetail>(_data.GetGSDataList("challenged"), data => new _PlayerDetail(data)); }
        }

        public GSData ScriptData
        {
            get { return _data.GetGSData("scriptData"); }
        }

        public class _PlayerDetail
        {
            private readonly GSData _data;

            internal _PlayerDetail(GSData data)
            {
                _data = data;
            }

            public string Id
            {
                get { return _data.GetString("id"); }
            }

            public string Name
            {
                get { return _data.GetString("name"); }
            }
        }
    }
}
