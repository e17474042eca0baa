using Util = GooglePlayGames.OurUtils.Logger;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The collection of scores to request from a leaderboard.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// The collection of public scores.
        /// </summary>
        Public = 1,

        /// <summary>
        /// The collection of scores for social networks.
        /// </summary>
        Social = 2
    }
}
