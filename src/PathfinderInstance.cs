using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A search algorithm bound to a graph and its settings. A found path is checked by the
	/// validator, when there is one, and counts as not found if it fails.
	/// </summary>
	public class PathfinderInstance
	{
		public Func<PathfinderInstance, int, int, Path> pathfinder { get; private set; }

		public WorldJITPathfinderGraph graph { get; private set; }

		public PathfinderArguments arguments { get; private set; }

		public Func<List<int>, bool> validator { get; private set; }

		/// <summary>
		/// Extra cost of stepping from one tile to the next, given the tile the search came from
		/// before (-1 at the start) and the node being expanded.
		/// </summary>
		public Func<int, int, int, AStarOpenListNode, int> additionalCost { get; private set; }

		public PathfinderInstance(Func<PathfinderInstance, int, int, Path> pathfinder, WorldJITPathfinderGraph graph, PathfinderArguments arguments, Func<List<int>, bool> validator = null, Func<int, int, int, AStarOpenListNode, int> additionalCost = null)
		{
			this.pathfinder = pathfinder;
			this.graph = graph;
			this.arguments = arguments ?? new PathfinderArguments();
			this.validator = validator;
			this.additionalCost = additionalCost;
		}

		public Path FindPath(int start, int target)
		{
			Path path = this.pathfinder(this, start, target);
			if (path.wasFound && this.validator != null && !this.validator(path.tiles))
			{
				path.wasFound = false;
			}
			return path;
		}
	}
}
