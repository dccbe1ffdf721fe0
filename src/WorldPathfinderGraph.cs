using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Graph over the world's tiles that keeps each tile's passable links cached; UpdateTile works
	/// them out again after the tile changed. Tiles never updated have no links.
	/// </summary>
	public class WorldPathfinderGraph : WorldJITPathfinderGraph
	{
		private readonly Dictionary<int, List<int>> _connections = new Dictionary<int, List<int>>();

		private readonly object _lock = new object();

		public WorldPathfinderGraph(Func<int, int, int> getCost, Action<int, List<int>> getConnections, Int2[] dirs) : base(getCost, getConnections, dirs)
		{
		}

		public void UpdateTile(int tile)
		{
			List<int> candidates = new List<int>();
			base.GetConnections(tile, candidates, true);
			List<int> links = new List<int>();
			foreach (int candidate in candidates)
			{
				if (candidate != tile && this.getCost(tile, candidate) != int.MaxValue && !links.Contains(candidate))
				{
					links.Add(candidate);
				}
			}
			lock (this._lock)
			{
				if (links.Count == 0)
				{
					this._connections.Remove(tile);
				}
				else
				{
					this._connections[tile] = links;
				}
			}
		}

		public override void GetConnections(int tile, List<int> result, bool includeNonAdjacent)
		{
			lock (this._lock)
			{
				List<int> links;
				if (!this._connections.TryGetValue(tile, out links))
				{
					return;
				}
				foreach (int link in links)
				{
					if (includeNonAdjacent || Tile.IsAdjacent(tile, link))
					{
						result.Add(link);
					}
				}
			}
		}
	}
}
