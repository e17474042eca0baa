/*
 * A GameSparks timer that is also driven from outside by Update calls that pass a tick count.
 */
namespace GameSparks.Platforms
{
	public interface IControlledTimer : IGameSparksTimer
	{
		void Update(long ticks);
	}
}
