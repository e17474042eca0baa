/*
 * Static entry points for analytics events, named for rating prompts, multiplayer searches, turns
 * and finished games, jokers, and ad requests and views. Every method here has an empty body, so a
 * call has no effect and returns at once. Callers may invoke them anywhere, in any order, without
 * setup.
 */
using UnityEngine;

public static class AnalyticsHelper {

    /// <summary>
    /// Takes no arguments, so no event data passes through any of these methods.
    /// </summary>
    public static void HighscoreRateRequest()
    {
    }

    public static void LevelupRateRequest()
    {
    }

    public static void ManualRateRequest()
    {
    }

    public static void UserSearchesMultiplayerGame()
    {
    }

    public static void UserTookMultiplayerTurn()
    {
    }

    public static void UserFinishedMultiplayerGame()
    {
    }

    public static void UserUsedSingleplayerJoker()
    {
    }

    public static void UserRequestedMultiplayerJokerAd()
    {
    }

    public static void UserWatchedMultiplayerJokerAd()
    {
    }

    public static void UserRequestedMultiplayerForcedAd()
    {
    }

    public static void UserWatchedMultiplayerForcedAd()
    {
    }

    public static void UserRequestedContinueAd()
    {
    }

    public static void UserWatchedContinueAd()
    {
    }

    public static void UserRequestedDoubleCoinAd()
    {
    }

    public static void UserWatchedDoubleCoinAd()
    {
    }

    public static void UserRequestedSingleplayerForcedAd()
    {
    }

    public static void UserWatchedSingleplayerForcedAd()
    {
    }
}
