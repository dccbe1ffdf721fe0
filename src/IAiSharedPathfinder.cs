using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Road pathfinder an actor shares between its placement searches. affectedTiles are the tiles
	/// of the building being placed, which paths may not cross; paths are those already planned
	/// for the same placement.
	/// </summary>
	public interface IAiSharedPathfinder
	{
		Path FindPath(int from, int to, IActor owner, List<int> affectedTiles, List<Path> paths);

		Path FindPathToStateRoad(int from, IActor owner, List<int> affectedTiles, List<Path> paths);

		bool ValidatePathPlacement(List<int> tiles);
	}
}
