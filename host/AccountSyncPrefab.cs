using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>The account window: GameSparks account, Google Play and Twitch links.</summary>
        private static GameObject AccountSyncPrefab()
        {
            var window = Ui.Add<AccountSyncController>("AccountSyncPrefab", null);
            return window.gameObject;
        }
    }
}
