namespace BelnoTor
{
	public class PathfinderArguments
	{
		public PathfinderOptions options = PathfinderOptions.NONE;

		public NodeIndexingMethod indexingMethod = NodeIndexingMethod.DICTIONARY;

		/// <summary>
		/// With no heuristics the search runs as a plain Dijkstra search.
		/// </summary>
		public PathfinderHeuristics heuristics;

		/// <summary>
		/// The search gives up after expanding this many tiles.
		/// </summary>
		public int panic = 50000;
	}
}
