/*
 * Refresh states with explicit values 0 to 3, so integer casts map fixed members.
 */
namespace Applications
{
	public enum RefreshingState
	{
		Waiting = 0,
		Working = 1,
		Error = 2,
		Completed = 3
	}
}
