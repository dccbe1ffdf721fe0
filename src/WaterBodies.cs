using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Connected bodies of water: water tiles joined through their four neighbours.
	/// </summary>
	public class WaterBodies
	{
		private readonly WorldWater _water;

		public WaterBodies(WorldWater water)
		{
			_water = water;
		}

		/// <summary>
		/// True when both tiles are water of the same body.
		/// </summary>
		public bool AreWaterTilesConnected(int tileA, int tileB)
		{
			if (!Tile.IsValid(tileA) || !Tile.IsValid(tileB) || !_water.IsWater(tileA) || !_water.IsWater(tileB))
			{
				return false;
			}

			var visited = new HashSet<int> { tileA };
			var open = new Queue<int>();
			open.Enqueue(tileA);
			while (open.Count > 0)
			{
				int tile = open.Dequeue();
				if (tile == tileB)
				{
					return true;
				}

				Tile.GetCoordinates(tile, out int x, out int y);
				foreach (Int2 offset in Tile.dir4I)
				{
					int nx = x + offset.x;
					int ny = y + offset.y;
					if (!Tile.IsValid(nx, ny))
					{
						continue;
					}

					int next = Tile.GetIndex(nx, ny);
					if (_water.IsWater(next) && visited.Add(next))
					{
						open.Enqueue(next);
					}
				}
			}

			return false;
		}
	}
}
