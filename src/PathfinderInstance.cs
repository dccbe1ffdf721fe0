using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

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

		public PathfinderArguments standardArguments { get; private set; }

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
			this.standardArguments = arguments ?? new PathfinderArguments();
			this.validator = validator;
			this.additionalCost = additionalCost;
		}

		/// <summary>
		/// A path from Pathfinding.pathPool. With the MULTITHREADED option the search runs on
		/// another thread and the path is not ready until it is done.
		/// </summary>
		public Path FindPath(int start, int target)
		{
			Path path = Pathfinding.pathPool.Get();
			path.start = start;
			path.target = target;
			if ((this.standardArguments.options & PathfinderOptions.MULTITHREADED) == 0)
			{
				this.Search(path, path.generation);
				return path;
			}
			path.isReady = false;
			int generation = path.generation;
			if (this.standardArguments.useCustomThreadForMultithreaded)
			{
				new Thread(() => this.Search(path, generation)) { IsBackground = true }.Start();
			}
			else
			{
				ThreadPool.QueueUserWorkItem((object state) => this.Search(path, generation));
			}
			return path;
		}

		/// <summary>
		/// A search with other arguments than the standard ones; null means the standard ones.
		/// </summary>
		public Path FindPath(int start, int target, PathfinderArguments arguments)
		{
			if (arguments == null || arguments == this.standardArguments)
			{
				return this.FindPath(start, target);
			}
			return new PathfinderInstance(this.pathfinder, this.graph, arguments, this.validator, this.additionalCost).FindPath(start, target);
		}

		private void Search(Path path, int generation)
		{
			Path found;
			try
			{
				found = this.pathfinder(this, path.start, path.target);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
				found = new Path();
			}
			bool valid = found.wasFound && (this.validator == null || this.validator(found.tiles));
			lock (path)
			{
				if (path.generation != generation)
				{
					return;
				}
				path.tiles.Clear();
				path.tiles.AddRange(found.tiles);
				path.cost = found.cost;
				path.wasFound = valid;
				path.isReady = true;
				Monitor.PulseAll(path);
			}
		}
	}
}
