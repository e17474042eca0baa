// Stand-in for Unity Ads (UnityEngine.Advertisements): a plain stand-in written for this project
// from its callers. An ad is always ready and ends as Finished unless the settings Ready and
// NextResult say otherwise; the result callback runs on the main thread at the next frame start.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static readonly List<Action> Pending = new List<Action>();

        static Advertisement()
        {
            Engine.FrameStart += RunPending;
        }

        /// <summary>Setting: whether an ad can be shown (IsReady); false is a device without ads.</summary>
        public static bool Ready { get; set; } = true;

        /// <summary>Setting: how every following ad ends (Finished, Skipped or Failed).</summary>
        public static ShowResult NextResult { get; set; } = ShowResult.Finished;

        /// <summary>The placements of the ads shown, in order.</summary>
        public static List<string> ShownPlacements { get; } = new List<string>();

        public static bool IsReady()
        {
            return Ready;
        }

        /// <summary>Shows the ad of the placement; when none is ready it ends as Failed without showing.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            var result = ShowResult.Failed;
            if (Ready)
            {
                ShownPlacements.Add(placementId);
                result = NextResult;
            }
            Debug.Log("ad " + placementId + ": " + result);
            var callback = options?.resultCallback;
            if (callback != null) Pending.Add(() => callback(result));
        }

        private static void RunPending()
        {
            var calls = Pending.ToArray();
            Pending.Clear();
            foreach (var call in calls) Engine.Guard(call);
        }
    }
}
