namespace BelnoTor
{
	/// <summary>
	/// Finds where the terrain asks for a wormhole: from a tile a network may be built on,
	/// straight through higher ground (a tunnel) or over water (a bridge) to the next such tile of
	/// the same height.
	/// </summary>
	public class WormholeManager : ManagerBehaviour<WormholeManager>
	{
		/// <summary>
		/// Longest wormhole searched for, in tiles.
		/// </summary>
		public int maxWormholeLength = 16;

		/// <summary>
		/// The first wormhole found from the tile, trying the four straight directions in order,
		/// whose road the build mode can lay a tile beyond each end on the map.
		/// </summary>
		public bool TryGetWormholeAtLocation(int tile, out WormholeType type, out int exit)
		{
			for (int direction = 0; direction < 4; direction++)
			{
				if (TryGetWormhole(tile, direction, out type, out exit) && IsOnMap(tile, -1, direction) && IsOnMap(exit, 1, direction))
				{
					return true;
				}
			}
			type = WormholeType.None;
			exit = -1;
			return false;
		}

		private static bool IsOnMap(int tile, int steps, int direction)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			return Tile.IsValid(x + Tile.dirX[direction] * steps, y + Tile.dirY[direction] * steps);
		}

		/// <summary>
		/// The wormhole from the tile in one straight direction: over water or through higher
		/// ground to the first tile of the same height a network may be built on.
		/// </summary>
		public bool TryGetWormhole(int tile, int direction, out WormholeType type, out int exit)
		{
			type = WormholeType.None;
			exit = -1;
			if (!Tile.IsValid(tile) || World.Block.IsBlocked(tile, BlockReason.CantBuildNetwork))
			{
				return false;
			}
			int height = World.Height.GetEdgeMaxHeight(tile);
			Tile.GetCoordinates(tile, out int x, out int y);
			WormholeType found = WormholeType.None;
			for (int step = 1; step <= maxWormholeLength; step++)
			{
				int nx = x + Tile.dirX[direction] * step;
				int ny = y + Tile.dirY[direction] * step;
				if (!Tile.IsValid(nx, ny))
				{
					return false;
				}
				int next = Tile.GetIndex(nx, ny);
				WormholeType kind = GetObstacle(next, height);
				if (step == 1)
				{
					found = kind;
					if (found == WormholeType.None)
					{
						return false;
					}
					continue;
				}
				if (kind == found)
				{
					continue;
				}
				if (kind == WormholeType.None && World.Height.GetEdgeMaxHeight(next) == height && !World.Block.IsBlocked(next, BlockReason.CantBuildNetwork))
				{
					type = found;
					exit = next;
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// What lies between two tiles in line: a bridge over water or lower ground, a tunnel
		/// through ground higher than the entrance.
		/// </summary>
		public static WormholeType GetLinkType(int entrance, int exit)
		{
			int height = World.Height.GetEdgeMaxHeight(entrance);
			Direction direction = (Direction)Tile.GetDirectionNonAdjacent(entrance, exit);
			for (int tile = Tile.Move(entrance, direction); tile != exit; tile = Tile.Move(tile, direction))
			{
				if (GetObstacle(tile, height) == WormholeType.TUNNEL)
				{
					return WormholeType.TUNNEL;
				}
			}
			return WormholeType.BRIDGE;
		}

		private static WormholeType GetObstacle(int tile, int height)
		{
			if (World.Water.IsWater(tile))
			{
				return WormholeType.BRIDGE;
			}
			return World.Height.GetEdgeMaxHeight(tile) > height ? WormholeType.TUNNEL : WormholeType.None;
		}
	}
}
