// Stand-in for the GameSparks client SDK (GameSparks.Core), written for this project from its
// callers in src/. Requests, replies and messages are JSON objects (System.Text.Json). There is no
// transport yet: the backend is never reachable, so GS.Available stays false, as on a device
// without network. Callbacks and message listeners run on the engine's main thread at the start
// of a frame (UnityEngine.Engine.FrameStart).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;

namespace GameSparks.Core
{
    public static class GS
    {
        private static readonly ConcurrentQueue<Action> MainThreadQueue = new ConcurrentQueue<Action>();
        private static readonly List<KeyValuePair<JsonObject, Action<JsonObject>>> DurableQueue = new List<KeyValuePair<JsonObject, Action<JsonObject>>>();
        private static volatile bool _available;

        static GS()
        {
            UnityEngine.Engine.FrameStart += RunMainThreadQueue;
        }

        /// <summary>Fires on the main thread each time the backend becomes reachable (true) or is lost (false).</summary>
        public static event Action<bool> GameSparksAvailable;

        /// <summary>True while the backend is reachable.</summary>
        public static bool Available
        {
            get { return _available; }
        }

        /// <summary>True while the backend is reachable and a sign-in has succeeded.</summary>
        public static bool Authenticated
        {
            get { return _available && GSPlatform.UserId != null; }
        }

        public static GSPlatformInfo GSPlatform { get; } = new GSPlatformInfo();

        /// <summary>
        /// The one way out for every request (serialized, with "@class"), and the seam where a
        /// transport goes. There is none yet, so nothing is reachable: a durable request waits in
        /// the queue until SetAvailable(true), any other request is answered at once with a
        /// timeout error. replyHandler may be called on any thread.
        /// </summary>
        internal static void Dispatch(JsonObject request, Action<JsonObject> replyHandler)
        {
            if (request["durable"] is JsonValue durable && durable.GetValueKind() == JsonValueKind.True)
            {
                lock (DurableQueue)
                {
                    DurableQueue.Add(new KeyValuePair<JsonObject, Action<JsonObject>>(request, replyHandler));
                }
                return;
            }
            replyHandler(new JsonObject { ["error"] = new JsonObject { ["error"] = "timeout" } });
        }

        /// <summary>For a transport: the backend became reachable or was lost. Queued durable requests go out again.</summary>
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

        /// <summary>For a transport: a message from the backend ("@class" e.g. ".ChallengeIssuedMessage") for its listeners.</summary>
        internal static void ReceiveMessage(JsonObject message)
        {
            RunOnMainThread(() => GSMessage.Deliver(new GSData(message)));
        }

        /// <summary>A successful sign-in makes the player known.</summary>
        internal static void NoteReply(GSTypedResponse response)
        {
            if (response is AuthenticationResponse authentication && !authentication.HasErrors)
            {
                GSPlatform.UserId = authentication.UserId;
            }
        }

        internal static void RunOnMainThread(Action action)
        {
            MainThreadQueue.Enqueue(action);
        }

        /// <summary>Runs what was queued before this frame started; what the callbacks queue runs next frame.</summary>
        private static void RunMainThreadQueue()
        {
            int count = MainThreadQueue.Count;
            for (int i = 0; i < count && MainThreadQueue.TryDequeue(out var action); i++)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // As in Unity: the exception is logged and the other callbacks still run.
                    Console.Error.WriteLine(e);
                }
            }
        }
    }

    public class GSPlatformInfo
    {
        /// <summary>The signed-in player's id, null before a successful sign-in.</summary>
        public string UserId { get; internal set; }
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
