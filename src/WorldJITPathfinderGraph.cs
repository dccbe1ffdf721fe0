using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Graph over the world's tiles whose edges are worked out when the search asks for them: each
	/// tile links to its neighbours in the given directions, plus any extra connections.
	/// A cost of int.MaxValue means the step cannot be taken.
	/// </summary>
	public class WorldJITPathfinderGraph
	{
		protected readonly Func<int, int, int> getCost;

		protected readonly Action<int, List<int>> getAdditionalConnections;

		protected readonly Int2[] dirs;

		public WorldJITPathfinderGraph(Func<int, int, int> getCost, Action<int, List<int>> getAdditionalConnections, Int2[] dirs)
		{
			this.getCost = getCost;
			this.getAdditionalConnections = getAdditionalConnections;
			this.dirs = dirs;
		}

		/// <summary>
		/// The step cost function the graph was made with.
		/// </summary>
		public Func<int, int, int> costFnc
		{
			get
			{
				return this.getCost;
			}
		}

		/// <summary>
		/// The function adding the extra connections the graph was made with; does nothing when
		/// there is none.
		/// </summary>
		public Action<int, List<int>> addConnectionsFnc
		{
			get
			{
				return this.getAdditionalConnections ?? ((int tile, List<int> result) => { });
			}
		}

		public virtual int GetCost(int from, int to)
		{
			return this.getCost(from, to);
		}

		/// <summary>
		/// Adds every tile reachable in one step from tile to result.
		/// </summary>
		public virtual void GetConnections(int tile, List<int> result, bool includeNonAdjacent)
		{
			int x;
			int y;
			Tile.GetCoordinates(tile, out x, out y);
			for (int i = 0; i < this.dirs.Length; i++)
			{
				int nx = x + this.dirs[i].x;
				int ny = y + this.dirs[i].y;
				if (Tile.IsValid(nx, ny))
				{
					result.Add(Tile.GetIndex(nx, ny));
				}
			}
			if (includeNonAdjacent && this.getAdditionalConnections != null)
			{
				this.getAdditionalConnections(tile, result);
			}
		}
	}
}
