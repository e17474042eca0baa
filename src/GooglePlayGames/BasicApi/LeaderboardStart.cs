using Util = GooglePlayGames.OurUtils.Logger;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Leaderboard start.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// The returned scores will be the top scores. There will be an
        /// indication provided if there is a player centered score to request
        /// (in the case that the player is not in the requested page size).
        /// </summary>
        TopScores = 1,

        /// <summary>
        /// The returned scores will be the scores centered around the
        /// currently signed in player. There will be an indication provided
        /// if there is a top score to request.
        /// </summary>
        PlayerCentered = 2
    }
}
