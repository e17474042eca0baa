using Util = GooglePlayGames.OurUtils.Logger;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The data source to access snapshots.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// First read from cache and then try to load the latest snapshot from network.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Load the latest snapshot from network.
        /// </summary>
        ReadNetworkOnly = 1
    }
}
