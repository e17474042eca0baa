// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms and
// UnityEngine.SocialPlatforms.Impl): a plain stand-in written for this project from its callers.
// Social forwards to the active platform, which PlayGamesPlatform.Activate sets; with no active
// platform every call ends in failure. Callbacks run on the main thread at the next frame start.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly List<Action> Pending = new List<Action>();
        private static readonly LocalUser Unbound = new LocalUser(null);

        static Social()
        {
            Engine.FrameStart += RunPending;
        }

        /// <summary>The platform that the calls go to (set by a platform's Activate); null for none.</summary>
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser => Active != null ? Active.localUser : Unbound;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (Active != null) Active.ReportScore(score, board, callback);
            else Fail(callback);
        }

        /// <summary>A call without a platform: logged, and the callback gets false at the next frame.</summary>
        internal static void Fail(Action<bool> callback)
        {
            Debug.Log("Social: no social platform is active");
            if (callback != null) Pending.Add(() => callback(false));
        }

        private static void RunPending()
        {
            var calls = Pending.ToArray();
            Pending.Clear();
            foreach (var call in calls) Engine.Guard(call);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A sign-in service that Social forwards to.</summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void Authenticate(ILocalUser user, Action<bool> callback);

        void ReportScore(long score, string board, Action<bool> callback);
    }

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>The player on this device; signing in goes through its platform.</summary>
    public class LocalUser : ILocalUser
    {
        private readonly ISocialPlatform _platform;

        public LocalUser(ISocialPlatform platform)
        {
            _platform = platform;
        }

        public void Authenticate(Action<bool> callback)
        {
            if (_platform != null) _platform.Authenticate(this, callback);
            else Social.Fail(callback);
        }
    }
}
