/*
 * Names three clock display states, numbered 0 to 2 in declared order.
 */
namespace Orbiter.Multiplayer.Client
{
	public enum ClockVisibility
	{
		Hidden,
		Fading,
		Visible
	}
}
