/*
 * Declares the platform-specific hooks a Play Games client relies on: building the platform
 * configuration and a token client, fetching player stats through a status-and-stats callback, and
 * setting where pop-ups appear. ReportProgress is a delegate for reporting a progress value for an
 * id and getting back a success flag.
 */
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

        TokenClient CreateTokenClient(bool reset);

        void GetPlayerStats(System.IntPtr apiClientPtr,
            System.Action<CommonStatusCodes, PlayerStats> callback);

        void SetGravityForPopups(System.IntPtr apiClient, Gravity gravity);
    }

    delegate void ReportProgress(string id, double progress, System.Action<bool> callback);
}
