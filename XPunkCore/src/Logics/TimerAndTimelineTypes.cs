/*
 * Callback delegates and three-mode enums for timers and for timelines.
 */
namespace XPunk.Core.Logics
{
	public delegate void TimelineCallback();

	public enum TimelineTypes
	{
		Oneshot,
		Looping,
		Persist
	}

	public delegate void TimerCallback();

	public enum TimerTypes
	{
		Oneshot,
		Looping,
		Persist
	}
}
