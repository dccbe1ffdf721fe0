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

		/// <summary>
		/// Extra cost of a step on top of the instance's own, with the same arguments.
		/// </summary>
		public System.Func<int, int, int, AStarOpenListNode, int> additionalCostFnc;

		/// <summary>
		/// A MULTITHREADED search runs on a thread of its own instead of the thread pool.
		/// </summary>
		public bool useCustomThreadForMultithreaded;

		/// <summary>
		/// Tries a tile's connections last to first, which picks the other of equally cheap paths.
		/// </summary>
		public bool reverseIteration;

		public PathfinderArguments Clone()
		{
			return (PathfinderArguments)this.MemberwiseClone();
		}
	}
}
