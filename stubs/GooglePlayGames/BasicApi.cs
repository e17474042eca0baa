// Stand-in for the Google Play Games plugin's API types (GooglePlayGames.BasicApi and the types
// that src's fragments in src/GooglePlayGames name): a plain stand-in written for this project
// from its callers. The configuration keeps what the game's builder calls set; the other types
// are only named by src's IClientImpl and InvitationReceivedDelegate fragments, so they are empty.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration(string[] scopes, bool requestServerAuthCode, bool forceRefresh)
        {
            Scopes = scopes;
            IsRequestingAuthCode = requestServerAuthCode;
            IsForcingRefresh = forceRefresh;
        }

        public string[] Scopes { get; }

        public bool IsRequestingAuthCode { get; }

        public bool IsForcingRefresh { get; }

        public class Builder
        {
            private readonly List<string> _scopes = new List<string>();
            private bool _requestServerAuthCode;
            private bool _forceRefresh;

            public Builder AddOauthScope(string scope)
            {
                if (!_scopes.Contains(scope)) _scopes.Add(scope);
                return this;
            }

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                _requestServerAuthCode = true;
                _forceRefresh = forceRefresh;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(_scopes.ToArray(), _requestServerAuthCode, _forceRefresh);
            }
        }
    }

    /// <summary>Named by src's IClientImpl.GetPlayerStats.</summary>
    public enum CommonStatusCodes
    {
    }

    /// <summary>Named by src's IClientImpl.GetPlayerStats.</summary>
    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>Named by src's InvitationReceivedDelegate.</summary>
    public class Invitation
    {
    }
}

namespace GooglePlayGames
{
    /// <summary>Named by src's IClientImpl.CreateTokenClient.</summary>
    public interface TokenClient
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>Named by src's IClientImpl.CreatePlatformConfiguration.</summary>
    public class PlatformConfiguration
    {
    }
}
