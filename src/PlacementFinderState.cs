/*
 * Enumerates three states: stopped or finished, searching, and stopping.
 */
namespace BelnoTor
{
	public enum PlacementFinderState
	{
		STOPPED_FINISHED,
		SEARCHING,
		STOPPING
	}
}
