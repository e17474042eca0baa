// Stand-in for the Google Play Games plugin's platform (GooglePlayGames.PlayGamesPlatform and
// GooglePlayGames.OurUtils.Logger): a plain stand-in written for this project from its callers.
// Sign-in succeeds with a fixed local account and a server auth code that the backend stand-in
// accepts; unlocked achievements and reported scores are kept for the host and the tests.
// Callbacks run on the main thread at the next frame start, as the plugin's do.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private readonly List<Action> _pending = new List<Action>();
        private readonly ILocalUser _localUser;
        private bool _signedIn;

        private PlayGamesPlatform()
        {
            _localUser = new LocalUser(this);
            Engine.FrameStart += RunPending;
        }

        /// <summary>Setting: the display name of the local account.</summary>
        public static string LocalUserName { get; set; } = "Local Player";

        /// <summary>Setting: the server auth code that a sign-in hands out (the backend stand-in accepts it).</summary>
        public static string LocalServerAuthCode { get; set; } = "local-auth-code";

        /// <summary>Setting: false makes every sign-in fail, as without a Google account.</summary>
        public static bool SignInSucceeds { get; set; } = true;

        public static PlayGamesPlatform Instance => _instance ?? (_instance = new PlayGamesPlatform());

        public static bool DebugLogEnabled
        {
            get { return OurUtils.Logger.DebugLogEnabled; }
            set { OurUtils.Logger.DebugLogEnabled = value; }
        }

        /// <summary>The configuration the game gave to InitializeInstance; null before.</summary>
        public PlayGamesClientConfiguration Configuration { get; private set; }

        /// <summary>Ids of the achievements unlocked (progress 100), in order, each once.</summary>
        public List<string> UnlockedAchievements { get; } = new List<string>();

        /// <summary>Every score reported while signed in, in order.</summary>
        public List<(string Board, long Score)> ReportedScores { get; } = new List<(string Board, long Score)>();

        public ILocalUser localUser => _localUser;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance.Configuration = configuration;
        }

        /// <summary>Makes this the platform that UnityEngine.Social forwards to.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            OurUtils.Logger.Log("activated");
            return Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            OurUtils.Logger.Log("sign-in requested");
            Later(() =>
            {
                _signedIn = _signedIn || SignInSucceeds;
                OurUtils.Logger.Log(_signedIn ? "signed in as " + LocalUserName : "sign-in failed");
                callback?.Invoke(_signedIn);
            });
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            Authenticate(callback);
        }

        public bool IsAuthenticated()
        {
            return _signedIn;
        }

        public void SignOut()
        {
            _signedIn = false;
            OurUtils.Logger.Log("signed out");
        }

        public string GetServerAuthCode()
        {
            return _signedIn ? LocalServerAuthCode : null;
        }

        public string GetUserDisplayName()
        {
            return _signedIn ? LocalUserName : string.Empty;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (_signedIn) ReportedScores.Add((board, score));
            OurUtils.Logger.Log("score " + score + " for " + board + (_signedIn ? "" : " refused: not signed in"));
            var ok = _signedIn;
            Later(() => callback?.Invoke(ok));
        }

        /// <summary>Progress 100 or more unlocks the achievement.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_signedIn && progress >= 100 && !UnlockedAchievements.Contains(achievementID))
            {
                UnlockedAchievements.Add(achievementID);
                OurUtils.Logger.Log("achievement unlocked: " + achievementID);
            }
            var ok = _signedIn;
            Later(() => callback?.Invoke(ok));
        }

        private void Later(Action call)
        {
            _pending.Add(call);
        }

        private void RunPending()
        {
            var calls = _pending.ToArray();
            _pending.Clear();
            foreach (var call in calls) Engine.Guard(call);
        }
    }
}

namespace GooglePlayGames.OurUtils
{
    /// <summary>The plugin's log: writes through Debug.Log while DebugLogEnabled is on.</summary>
    public static class Logger
    {
        public static bool DebugLogEnabled { get; set; }

        public static void Log(string message)
        {
            if (DebugLogEnabled) Debug.Log("[Play Games] " + message);
        }
    }
}
