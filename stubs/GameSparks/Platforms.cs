// Stand-in for the GameSparks client SDK (GameSparks.Platforms), written for this project from its
// callers in src/: src/GameSparks/Platforms/IControlledTimer.cs extends this interface and nothing
// calls a member of it.
namespace GameSparks.Platforms
{
    public interface IGameSparksTimer
    {
    }
}
