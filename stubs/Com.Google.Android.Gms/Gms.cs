// Stand-in for the Google Play services Java bindings (Com.Google.Android.Gms.*): a plain
// stand-in written for this project from its callers. Only the types that src's fragments
// (src/Com/Google/Android/Gms) name, as small as compiles; nothing in the game calls them.
namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>Named by src's Result.getStatus.</summary>
    public class Status
    {
    }

    /// <summary>Named by src's Stats.loadPlayerStats.</summary>
    public class PendingResult<R>
    {
    }

    /// <summary>Named by src's Stats.loadPlayerStats.</summary>
    public class GoogleApiClient
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>Named by src's Stats_LoadPlayerStatsResult.getPlayerStats.</summary>
    public interface PlayerStats
    {
    }

    /// <summary>Named by src's Stats.loadPlayerStats.</summary>
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
