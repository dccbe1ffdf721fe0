/*
 * Finds a cheapest path between two tile indices with A*, using a PathfinderInstance's graph,
 * extra cost callbacks and options. Nodes are indexed either in a world-sized array or in a
 * dictionary, as the arguments choose. The open list is a binary heap in which superseded entries
 * are left behind and skipped when popped. A step or extra cost of int.MaxValue bars a move. After
 * panic expansions the search gives up and returns a Path with wasFound unset.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Search algorithms and heuristics for PathfinderInstance.
	/// </summary>
	public static class Pathfinding
	{
		/// <summary>
		/// Cost of one straight step, which the heuristics count per tile.
		/// </summary>
		public const int StepCost = 10;

		public static readonly Func<PathfinderInstance, int, int, Path> astar = AStar;

		/// <summary>
		/// Paths handed out by PathfinderInstance.FindPath; return them when done with them.
		/// </summary>
		public static readonly ObjectPool<Path> pathPool = new ObjectPool<Path>(() => new Path(), (Path path) => path.Reset());

		/// <summary>
		/// Manhattan distance in steps times StepCost, e.g. tiles 3 apart on x and 4 on y give 70.
		/// </summary>
		public static int ManhattanHeuristic(int from, int to)
		{
			int fx;
			int fy;
			int tx;
			int ty;
			Tile.GetCoordinates(from, out fx, out fy);
			Tile.GetCoordinates(to, out tx, out ty);
			return (Math.Abs(fx - tx) + Math.Abs(fy - ty)) * StepCost;
		}

		private static Path AStar(PathfinderInstance instance, int start, int target)
		{
			// A new Path is always created here rather than taken from pathPool.
			Path path = new Path();
			PathfinderArguments args = instance.standardArguments;
			bool includeNonAdjacent = (args.options & PathfinderOptions.DISABLE_NON_ADJACENT) == 0;
			Dictionary<int, AStarOpenListNode> nodeLookup = null;
			AStarOpenListNode[] nodeArray = null;
			if (args.indexingMethod == NodeIndexingMethod.WORLD_ARRAY)
			{
				// One slot per world tile, while the dictionary holds only the tiles the search
				// touches.
				nodeArray = new AStarOpenListNode[World.SizeIndex];
			}
			else
			{
				nodeLookup = new Dictionary<int, AStarOpenListNode>();
			}
			Func<int, AStarOpenListNode> getNode = (int tile) =>
			{
				if (nodeArray != null)
				{
					return nodeArray[tile];
				}
				AStarOpenListNode found;
				nodeLookup.TryGetValue(tile, out found);
				return found;
			};
			Action<AStarOpenListNode> setNode = (AStarOpenListNode node) =>
			{
				if (nodeArray != null)
				{
					nodeArray[node.tile] = node;
				}
				else
				{
					nodeLookup[node.tile] = node;
				}
			};
			OpenList open = new OpenList();
			AStarOpenListNode startNode = new AStarOpenListNode
			{
				tile = start,
				cost = 0,
				estimate = Estimate(args, start, target)
			};
			setNode(startNode);
			open.Push(startNode);
			List<int> connections = new List<int>();
			int expanded = 0;
			while (open.Count > 0)
			{
				AStarOpenListNode current = open.Pop();
				// Entries superseded by a cheaper node were marked closed and are dropped here.
				if (current.closed)
				{
					continue;
				}
				current.closed = true;
				// The target is tested when popped, not when pushed, so cheaper entries ahead of
				// it in the heap are expanded first.
				if (current.tile == target)
				{
					path.wasFound = true;
					path.cost = current.cost;
					// Follows parent links back to the start. For example, start 5, then 6, then
					// target 7 is collected as 7, 6, 5 and then reversed.
					for (AStarOpenListNode node = current; node != null; node = node.parent)
					{
						path.tiles.Add(node.tile);
					}
					path.tiles.Reverse();
					return path;
				}
				// Allows panic non-target expansions; the next one breaks out and returns a path
				// that was not found.
				if (++expanded > args.panic)
				{
					break;
				}
				connections.Clear();
				instance.graph.GetConnections(current.tile, connections, includeNonAdjacent);
				if (args.reverseIteration)
				{
					connections.Reverse();
				}
				// -1 marks the start node, which was approached from no tile.
				int approachedFrom = (current.parent != null) ? current.parent.tile : -1;
				foreach (int next in connections)
				{
					int stepCost = instance.graph.GetCost(current.tile, next);
					if (stepCost == int.MaxValue)
					{
						continue;
					}
					// The costs are summed as a long so adding values near int.MaxValue cannot
					// wrap. Totals reaching int.MaxValue are skipped below, so the cast to int
					// stays in range.
					long total = (long)current.cost + stepCost;
					if (instance.additionalCost != null)
					{
						int extra = instance.additionalCost(current.tile, next, approachedFrom, current);
						if (extra == int.MaxValue)
						{
							continue;
						}
						total += extra;
					}
					if (args.additionalCostFnc != null)
					{
						int extra = args.additionalCostFnc(current.tile, next, approachedFrom, current);
						if (extra == int.MaxValue)
						{
							continue;
						}
						total += extra;
					}
					if (total >= int.MaxValue)
					{
						continue;
					}
					AStarOpenListNode nextNode = getNode(next);
					if (nextNode == null)
					{
						nextNode = new AStarOpenListNode
						{
							tile = next
						};
						setNode(nextNode);
					}
					else if (nextNode.closed || nextNode.cost <= total)
					{
						// A closed tile, or one already reached at equal or lower cost, is left as
						// it is.
						continue;
					}
					else
					{
						// A cheaper way was found: the old entry stays in the heap marked closed,
						// so it is skipped, and a fresh node takes its place.
						nextNode.closed = true;
						nextNode = new AStarOpenListNode
						{
							tile = next
						};
						setNode(nextNode);
					}
					nextNode.parent = current;
					nextNode.cost = (int)total;
					// The priority is cost plus estimate, capped at int.MaxValue. For example, a
					// cost of 30 plus a ManhattanHeuristic estimate of 70 gives 100.
					long estimate = total + Estimate(args, next, target);
					nextNode.estimate = (estimate >= int.MaxValue) ? int.MaxValue : (int)estimate;
					open.Push(nextNode);
				}
			}
			return path;
		}

		private static int Estimate(PathfinderArguments args, int from, int to)
		{
			// Without heuristics the estimate is 0, so nodes are ordered by cost alone.
			if (args.heuristics == null)
			{
				return 0;
			}
			return args.heuristics(from, to);
		}

		/// <summary>
		/// Binary min-heap on estimate, then cost.
		/// </summary>
		private class OpenList
		{
			private readonly List<AStarOpenListNode> _heap = new List<AStarOpenListNode>();

			public int Count
			{
				get
				{
					return this._heap.Count;
				}
			}

			public void Push(AStarOpenListNode node)
			{
				this._heap.Add(node);
				int i = this._heap.Count - 1;
				while (i > 0)
				{
					// The parent of index i is (i - 1) / 2; for example, 5 gives 2, and the
					// children of i are 2i+1 and 2i+2.
					int parent = (i - 1) / 2;
					if (!Less(this._heap[i], this._heap[parent]))
					{
						break;
					}
					Swap(i, parent);
					i = parent;
				}
			}

			public AStarOpenListNode Pop()
			{
				// Callers must check Count first, since index 0 is read unconditionally. The last
				// element moves to the root and sinks to its place.
				AStarOpenListNode top = this._heap[0];
				int last = this._heap.Count - 1;
				this._heap[0] = this._heap[last];
				this._heap.RemoveAt(last);
				int i = 0;
				while (true)
				{
					int left = i * 2 + 1;
					int right = left + 1;
					int smallest = i;
					if (left < this._heap.Count && Less(this._heap[left], this._heap[smallest]))
					{
						smallest = left;
					}
					if (right < this._heap.Count && Less(this._heap[right], this._heap[smallest]))
					{
						smallest = right;
					}
					if (smallest == i)
					{
						break;
					}
					Swap(i, smallest);
					i = smallest;
				}
				return top;
			}

			private static bool Less(AStarOpenListNode a, AStarOpenListNode b)
			{
				if (a.estimate != b.estimate)
				{
					return a.estimate < b.estimate;
				}
				// On equal estimates the higher cost wins, which prefers nodes nearer the target.
				// For example, with both estimates at 100 and costs of 60 and 40, the node with
				// cost 60 pops first.
				return a.cost > b.cost;
			}

			private void Swap(int a, int b)
			{
				AStarOpenListNode tmp = this._heap[a];
				this._heap[a] = this._heap[b];
				this._heap[b] = tmp;
			}
		}
	}
}
