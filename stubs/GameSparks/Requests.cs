// Stand-in for the GameSparks client SDK (GameSparks.Api.Requests), written for this project from
// its callers in src/. A request is a JSON object: "@class" (e.g. ".LogEventRequest") plus the
// fields set on it; event attributes are fields of their own. Send hands a copy to GS.Dispatch and
// runs the callback on the main thread at the start of a frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse
    {
        private readonly JsonObject _json;
        private readonly Func<GSData, TResponse> _makeResponse;

        protected GSTypedRequest(string className, Func<GSData, TResponse> makeResponse)
        {
            _json = new JsonObject { ["@class"] = className };
            _makeResponse = makeResponse;
        }

        /// <summary>A durable request that cannot be sent now is kept and sent once the backend is available.</summary>
        public TRequest SetDurable(bool durable)
        {
            return Set("durable", durable);
        }

        public TRequest SetMaxResponseTimeInMillis(long millis)
        {
            return Set("maxResponseTimeInMillis", millis);
        }

        /// <summary>The callback gets the reply, with or without errors.</summary>
        public void Send(Action<TResponse> callback)
        {
            Dispatch(response => callback?.Invoke(response));
        }

        /// <summary>A reply with errors goes to errorCallback, any other to successCallback.</summary>
        public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback)
        {
            Dispatch(response => (response.HasErrors ? errorCallback : successCallback)?.Invoke(response));
        }

        protected TRequest Set(string key, JsonNode value)
        {
            _json[key] = value;
            return (TRequest)this;
        }

        protected TRequest Set(string key, List<string> values)
        {
            return Set(key, values == null ? null : new JsonArray(values.Select(value => (JsonNode)value).ToArray()));
        }

        protected TRequest Set(string key, DateTime time)
        {
            return Set(key, time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
        }

        private void Dispatch(Action<TResponse> handle)
        {
            GS.Dispatch(_json.DeepClone().AsObject(), reply => GS.RunOnMainThread(() =>
            {
                TResponse response = _makeResponse(new GSData(reply));
                handle(response);
            }));
        }
    }

    public class AcceptChallengeRequest : GSTypedRequest<AcceptChallengeRequest, AcceptChallengeResponse>
    {
        public AcceptChallengeRequest() : base(".AcceptChallengeRequest", data => new AcceptChallengeResponse(data))
        {
        }

        public AcceptChallengeRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            return Set("challengeInstanceId", challengeInstanceId);
        }
    }

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest() : base(".AuthenticationRequest", data => new AuthenticationResponse(data))
        {
        }

        public AuthenticationRequest SetUserName(string userName)
        {
            return Set("userName", userName);
        }

        public AuthenticationRequest SetPassword(string password)
        {
            return Set("password", password);
        }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base(".ChangeUserDetailsRequest", data => new ChangeUserDetailsResponse(data))
        {
        }

        public ChangeUserDetailsRequest SetUserName(string userName)
        {
            return Set("userName", userName);
        }

        public ChangeUserDetailsRequest SetDisplayName(string displayName)
        {
            return Set("displayName", displayName);
        }

        public ChangeUserDetailsRequest SetNewPassword(string newPassword)
        {
            return Set("newPassword", newPassword);
        }

        public ChangeUserDetailsRequest SetOldPassword(string oldPassword)
        {
            return Set("oldPassword", oldPassword);
        }
    }

    public class CreateChallengeRequest : GSTypedRequest<CreateChallengeRequest, CreateChallengeResponse>
    {
        public CreateChallengeRequest() : base(".CreateChallengeRequest", data => new CreateChallengeResponse(data))
        {
        }

        /// <summary>"PUBLIC" or "PRIVATE".</summary>
        public CreateChallengeRequest SetAccessType(string accessType)
        {
            return Set("accessType", accessType);
        }

        public CreateChallengeRequest SetAutoStartJoinedChallengeOnMaxPlayers(bool autoStart)
        {
            return Set("autoStartJoinedChallengeOnMaxPlayers", autoStart);
        }

        public CreateChallengeRequest SetChallengeShortCode(string challengeShortCode)
        {
            return Set("challengeShortCode", challengeShortCode);
        }

        public CreateChallengeRequest SetMaxPlayers(long maxPlayers)
        {
            return Set("maxPlayers", maxPlayers);
        }

        public CreateChallengeRequest SetMinPlayers(long minPlayers)
        {
            return Set("minPlayers", minPlayers);
        }

        public CreateChallengeRequest SetEndTime(DateTime endTime)
        {
            return Set("endTime", endTime);
        }

        public CreateChallengeRequest SetExpiryTime(DateTime expiryTime)
        {
            return Set("expiryTime", expiryTime);
        }

        public CreateChallengeRequest SetUsersToChallenge(List<string> usersToChallenge)
        {
            return Set("usersToChallenge", usersToChallenge);
        }
    }

    public class DeclineChallengeRequest : GSTypedRequest<DeclineChallengeRequest, DeclineChallengeResponse>
    {
        public DeclineChallengeRequest() : base(".DeclineChallengeRequest", data => new DeclineChallengeResponse(data))
        {
        }

        public DeclineChallengeRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            return Set("challengeInstanceId", challengeInstanceId);
        }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        /// <summary>
        /// This stub sends no device fields. The SDK's request fills deviceId and deviceOS from the
        /// platform itself, so it needs no setters.
        /// </summary>
        public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest", data => new AuthenticationResponse(data))
        {
        }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base(".FacebookConnectRequest", data => new AuthenticationResponse(data))
        {
        }

        public FacebookConnectRequest SetAccessToken(string accessToken)
        {
            return Set("accessToken", accessToken);
        }

        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLink)
        {
            return Set("doNotLinkToCurrentPlayer", doNotLink);
        }

        public FacebookConnectRequest SetSyncDisplayName(bool syncDisplayName)
        {
            return Set("syncDisplayName", syncDisplayName);
        }

        public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible)
        {
            return Set("switchIfPossible", switchIfPossible);
        }
    }

    public class FindChallengeRequest : GSTypedRequest<FindChallengeRequest, FindChallengeResponse>
    {
        public FindChallengeRequest() : base(".FindChallengeRequest", data => new FindChallengeResponse(data))
        {
        }

        public FindChallengeRequest SetAccessType(string accessType)
        {
            return Set("accessType", accessType);
        }

        public FindChallengeRequest SetCount(long count)
        {
            return Set("count", count);
        }
    }

    public class GetChallengeRequest : GSTypedRequest<GetChallengeRequest, GetChallengeResponse>
    {
        public GetChallengeRequest() : base(".GetChallengeRequest", data => new GetChallengeResponse(data))
        {
        }

        public GetChallengeRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            return Set("challengeInstanceId", challengeInstanceId);
        }
    }

    public class GetLeaderboardEntriesRequest : GSTypedRequest<GetLeaderboardEntriesRequest, GetLeaderboardEntriesResponse>
    {
        public GetLeaderboardEntriesRequest() : base(".GetLeaderboardEntriesRequest", data => new GetLeaderboardEntriesResponse(data))
        {
        }

        public GetLeaderboardEntriesRequest SetLeaderboards(List<string> leaderboards)
        {
            return Set("leaderboards", leaderboards);
        }
    }

    public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, AuthenticationResponse>
    {
        public GooglePlayConnectRequest() : base(".GooglePlayConnectRequest", data => new AuthenticationResponse(data))
        {
        }

        public GooglePlayConnectRequest SetCode(string code)
        {
            return Set("code", code);
        }

        public GooglePlayConnectRequest SetRedirectUri(string redirectUri)
        {
            return Set("redirectUri", redirectUri);
        }

        public GooglePlayConnectRequest SetDisplayName(string displayName)
        {
            return Set("displayName", displayName);
        }

        public GooglePlayConnectRequest SetSwitchIfPossible(bool switchIfPossible)
        {
            return Set("switchIfPossible", switchIfPossible);
        }
    }

    public class JoinChallengeRequest : GSTypedRequest<JoinChallengeRequest, JoinChallengeResponse>
    {
        public JoinChallengeRequest() : base(".JoinChallengeRequest", data => new JoinChallengeResponse(data))
        {
        }

        public JoinChallengeRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            return Set("challengeInstanceId", challengeInstanceId);
        }
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
    {
        public LeaderboardDataRequest() : base(".LeaderboardDataRequest", data => new LeaderboardDataResponse(data))
        {
        }

        public LeaderboardDataRequest SetLeaderboardShortCode(string leaderboardShortCode)
        {
            return Set("leaderboardShortCode", leaderboardShortCode);
        }

        public LeaderboardDataRequest SetEntryCount(long entryCount)
        {
            return Set("entryCount", entryCount);
        }
    }

    public class ListChallengeRequest : GSTypedRequest<ListChallengeRequest, ListChallengeResponse>
    {
        public ListChallengeRequest() : base(".ListChallengeRequest", data => new ListChallengeResponse(data))
        {
        }

        public ListChallengeRequest SetShortCode(string shortCode)
        {
            return Set("shortCode", shortCode);
        }

        public ListChallengeRequest SetStates(List<string> states)
        {
            return Set("states", states);
        }
    }

    public class LogChallengeEventRequest : GSTypedRequest<LogChallengeEventRequest, LogChallengeEventResponse>
    {
        public LogChallengeEventRequest() : base(".LogChallengeEventRequest", data => new LogChallengeEventResponse(data))
        {
        }

        public LogChallengeEventRequest SetEventKey(string eventKey)
        {
            return Set("eventKey", eventKey);
        }

        public LogChallengeEventRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            return Set("challengeInstanceId", challengeInstanceId);
        }

        public LogChallengeEventRequest SetEventAttribute(string key, string value)
        {
            return Set(key, value);
        }

        public LogChallengeEventRequest SetEventAttribute(string key, long value)
        {
            return Set(key, value);
        }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base(".LogEventRequest", data => new LogEventResponse(data))
        {
        }

        public LogEventRequest SetEventKey(string eventKey)
        {
            return Set("eventKey", eventKey);
        }

        public LogEventRequest SetEventAttribute(string key, string value)
        {
            return Set(key, value);
        }

        public LogEventRequest SetEventAttribute(string key, long value)
        {
            return Set(key, value);
        }
    }

    public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
    {
        public SocialDisconnectRequest() : base(".SocialDisconnectRequest", data => new SocialDisconnectResponse(data))
        {
        }

        /// <summary>"GY" (Google Play), "TC" (Twitch), ...</summary>
        public SocialDisconnectRequest SetSystemId(string systemId)
        {
            return Set("systemId", systemId);
        }
    }

    public class TwitchConnectRequest : GSTypedRequest<TwitchConnectRequest, AuthenticationResponse>
    {
        public TwitchConnectRequest() : base(".TwitchConnectRequest", data => new AuthenticationResponse(data))
        {
        }

        public TwitchConnectRequest SetAccessToken(string accessToken)
        {
            return Set("accessToken", accessToken);
        }

        public TwitchConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLink)
        {
            return Set("doNotLinkToCurrentPlayer", doNotLink);
        }

        public TwitchConnectRequest SetSyncDisplayName(bool syncDisplayName)
        {
            return Set("syncDisplayName", syncDisplayName);
        }

        public TwitchConnectRequest SetSwitchIfPossible(bool switchIfPossible)
        {
            return Set("switchIfPossible", switchIfPossible);
        }
    }

    public class WithdrawChallengeRequest : GSTypedRequest<WithdrawChallengeRequest, WithdrawChallengeResponse>
    {
        public WithdrawChallengeRequest() : base(".WithdrawChallengeRequest", data => new WithdrawChallengeResponse(data))
        {
        }

        public WithdrawChallengeRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            return Set("challengeInstanceId", challengeInstanceId);
        }
    }
}
