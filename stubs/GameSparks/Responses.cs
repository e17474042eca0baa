// Stand-in for the GameSparks client SDK (GameSparks.Api.Responses), written for this project from
// its callers in src/. A response reads the reply's JSON object with the field names GameSparks
// uses ("userId", "displayName", "challengeInstanceId", "challenge", "challengeInstances",
// "joined", "data", ...); HasErrors, Errors, ScriptData, JSONString and BaseData come from
// GSTypedResponse.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AcceptChallengeResponse : GSTypedResponse
    {
        internal AcceptChallengeResponse(GSData data) : base(data)
        {
        }
    }

    /// <summary>The reply to every sign-in request (credentials, device, Google Play, Twitch, Facebook).</summary>
    public class AuthenticationResponse : GSTypedResponse
    {
        internal AuthenticationResponse(GSData data) : base(data)
        {
        }

        public string UserId
        {
            get { return BaseData.GetString("userId"); }
        }

        public string DisplayName
        {
            get { return BaseData.GetString("displayName"); }
        }
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
        internal ChangeUserDetailsResponse(GSData data) : base(data)
        {
        }
    }

    public class CreateChallengeResponse : GSTypedResponse
    {
        internal CreateChallengeResponse(GSData data) : base(data)
        {
        }

        public string ChallengeInstanceId
        {
            get { return BaseData.GetString("challengeInstanceId"); }
        }
    }

    public class DeclineChallengeResponse : GSTypedResponse
    {
        internal DeclineChallengeResponse(GSData data) : base(data)
        {
        }
    }

    public class FindChallengeResponse : GSTypedResponse
    {
        internal FindChallengeResponse(GSData data) : base(data)
        {
        }

        public GSEnumerable<_Challenge> ChallengeInstances
        {
            get { return new GSEnumerable<_Challenge>(BaseData.GetGSDataList("challengeInstances"), data => new _Challenge(data)); }
        }

        public class _Challenge : GSChallenge
        {
            internal _Challenge(GSData data) : base(data)
            {
            }
        }
    }

    public class GetChallengeResponse : GSTypedResponse
    {
        internal GetChallengeResponse(GSData data) : base(data)
        {
        }

        public _Challenge Challenge
        {
            get { return Wrap(BaseData.GetGSData("challenge"), data => new _Challenge(data)); }
        }

        public class _Challenge : GSChallenge
        {
            internal _Challenge(GSData data) : base(data)
            {
            }
        }
    }

    /// <summary>The player's own entries: BaseData holds one object per leaderboard short code.</summary>
    public class GetLeaderboardEntriesResponse : GSTypedResponse
    {
        internal GetLeaderboardEntriesResponse(GSData data) : base(data)
        {
        }
    }

    public class JoinChallengeResponse : GSTypedResponse
    {
        internal JoinChallengeResponse(GSData data) : base(data)
        {
        }

        public bool? Joined
        {
            get { return BaseData.GetBoolean("joined"); }
        }
    }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        internal LeaderboardDataResponse(GSData data) : base(data)
        {
        }

        public GSEnumerable<_LeaderboardData> Data
        {
            get { return new GSEnumerable<_LeaderboardData>(BaseData.GetGSDataList("data"), data => new _LeaderboardData(data)); }
        }

        /// <summary>One entry: "rank", "userName", "userId" and the leaderboard's own fields (e.g. "highscore", "win").</summary>
        public class _LeaderboardData
        {
            private readonly GSData _data;

            internal _LeaderboardData(GSData data)
            {
                _data = data;
            }

            public long? Rank
            {
                get { return (long?)_data.GetDouble("rank"); }
            }

            public string UserName
            {
                get { return _data.GetString("userName"); }
            }

            /// <summary>Every field of the entry as a plain value: string, long, double, bool, or JSON text for objects and arrays.</summary>
            public IDictionary<string, object> JSONData
            {
                get { return _data.Json.ToDictionary(entry => entry.Key, entry => PlainValue(entry.Value)); }
            }

            private static object PlainValue(JsonNode node)
            {
                if (!(node is JsonValue value))
                {
                    // Nested objects and arrays come back here as JSON text, unlike the GameSparks
                    // SDK, which hands them over already parsed as dictionaries and lists.
                    return node?.ToJsonString();
                }
                switch (value.GetValueKind())
                {
                    case JsonValueKind.String:
                        return value.GetValue<string>();
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.Number:
                        string text = value.ToJsonString();
                        long whole;
                        return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole) ? whole : (object)double.Parse(text, CultureInfo.InvariantCulture);
                }
                return null;
            }
        }
    }

    public class ListChallengeResponse : GSTypedResponse
    {
        internal ListChallengeResponse(GSData data) : base(data)
        {
        }

        public GSEnumerable<_Challenge> ChallengeInstances
        {
            get { return new GSEnumerable<_Challenge>(BaseData.GetGSDataList("challengeInstances"), data => new _Challenge(data)); }
        }

        public class _Challenge : GSChallenge
        {
            internal _Challenge(GSData data) : base(data)
            {
            }
        }
    }

    public class LogChallengeEventResponse : GSTypedResponse
    {
        internal LogChallengeEventResponse(GSData data) : base(data)
        {
        }
    }

    public class LogEventResponse : GSTypedResponse
    {
        internal LogEventResponse(GSData data) : base(data)
        {
        }
    }

    public class SocialDisconnectResponse : GSTypedResponse
    {
        internal SocialDisconnectResponse(GSData data) : base(data)
        {
        }
    }

    public class WithdrawChallengeResponse : GSTypedResponse
    {
        internal WithdrawChallengeResponse(GSData data) : base(data)
        {
        }
    }
}
