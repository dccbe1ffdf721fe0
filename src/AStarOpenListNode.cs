namespace BelnoTor
{
	/// <summary>
	/// A tile reached by the A* search, with the cheapest known way to it.
	/// </summary>
	public class AStarOpenListNode
	{
		public int tile;

		public AStarOpenListNode parent;

		/// <summary>
		/// Cost from the start to this tile.
		/// </summary>
		public int cost;

		/// <summary>
		/// cost plus the heuristic estimate to the target; the open list is ordered by it.
		/// </summary>
		public int estimate;

		public bool closed;
	}
}
