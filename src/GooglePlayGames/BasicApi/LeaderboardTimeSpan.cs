using Util = GooglePlayGames.OurUtils.Logger;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The time span to request scores from a Leaderboard.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// The time span for the last 24 hours.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// The time span for the last 7 rolling days.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// The time span across all time.
        /// </summary>
        AllTime = 3
    }
}
