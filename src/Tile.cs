using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tile index arithmetic: a tile index is y * World.Size + x. Directions 0 to 3 are the straight
	/// neighbours (y - 1, x + 1, y + 1, x - 1) and 4 to 7 the diagonal ones, in the order of the
	/// connectivity bits.
	/// </summary>
	public static class Tile
	{
		public static readonly int[] dirX = {0, 1, 0, -1, 1, -1, -1, 1};
		public static readonly int[] dirY = {-1, 0, 1, 0, -1, 1, -1, 1};

		public static readonly Int2[] dir4I = CreateOffsets(4);
		public static readonly Int2[] dir8I = CreateOffsets(8);

		public static readonly Direction[] directions = CreateDirections();

		/// <summary>
		/// Index offsets of the neighbours; they depend on the world size and are rebuilt by
		/// Initialize.
		/// </summary>
		public static int[] dir4 = new int[4];
		public static int[] dir8 = new int[8];

		public static void Initialize(int worldSize)
		{
			for (int i = 0; i < 8; i++)
			{
				dir8[i] = dirY[i] * worldSize + dirX[i];
				if (i < 4)
				{
					dir4[i] = dir8[i];
				}
			}
		}

		public static int GetIndex(int x, int y)
		{
			return y * World.Size + x;
		}

		public static int GetIndex(Int2 coordinates)
		{
			return GetIndex(coordinates.x, coordinates.y);
		}

		/// <summary>
		/// Coordinates of a drawing region (see WorldVisuals.REGION_SIZE) from its index.
		/// </summary>
		public static void GetRegionCoordinates(int regionIndex, out int x, out int y)
		{
			int perRow = WorldVisuals.GetRegionsPerRow();
			x = regionIndex % perRow;
			y = regionIndex / perRow;
		}

		public static int GetIndex(Vector2Int pixelCoordinates)
		{
			return GetIndex(pixelCoordinates.x, pixelCoordinates.y);
		}

		public static int GetIndex(Vector3 position)
		{
			return GetIndex(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
		}

		public static void GetCoordinates(int index, out int x, out int y)
		{
			y = index / World.Size;
			x = index - y * World.Size;
		}

		public static Int2 GetCoordinates(int index)
		{
			GetCoordinates(index, out int x, out int y);
			return new Int2(x, y);
		}

		public static Int2 GetCoordinates(Vector3 position)
		{
			return new Int2(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
		}

		public static Vector2Int GetCoordinatesVector(int index)
		{
			GetCoordinates(index, out int x, out int y);
			return new Vector2Int(x, y);
		}

		public static string GetCoordinateString(int index)
		{
			GetCoordinates(index, out int x, out int y);
			return $"({x}, {y})";
		}

		public static bool IsValid(int x, int y)
		{
			return x >= 0 && y >= 0 && x < World.Size && y < World.Size;
		}

		public static bool IsValid(Int2 coordinates)
		{
			return IsValid(coordinates.x, coordinates.y);
		}

		public static bool IsValid(int value)
		{
			return value >= 0 && value < World.SizeIndex;
		}

		/// <summary>
		/// True for tiles on the outermost ring of the world.
		/// </summary>
		public static bool IsBorder(int tile)
		{
			GetCoordinates(tile, out int x, out int y);
			return x == 0 || y == 0 || x == World.Size - 1 || y == World.Size - 1;
		}

		public static int DistanceSq(int x1, int y1, int x2, int y2)
		{
			int dx = x2 - x1;
			int dy = y2 - y1;
			return dx * dx + dy * dy;
		}

		public static int DistanceSq(int tile1, int tile2)
		{
			GetCoordinates(tile1, out int x1, out int y1);
			GetCoordinates(tile2, out int x2, out int y2);
			return DistanceSq(x1, y1, x2, y2);
		}

		public static float Distance(int tile1, int tile2)
		{
			return Mathf.Sqrt(DistanceSq(tile1, tile2));
		}

		/// <summary>
		/// The larger of the distances along x and along y.
		/// </summary>
		public static int AxisDistance(int tile1, int tile2)
		{
			GetCoordinates(tile1, out int x1, out int y1);
			GetCoordinates(tile2, out int x2, out int y2);
			return Mathf.Max(Mathf.Abs(x2 - x1), Mathf.Abs(y2 - y1));
		}

		/// <summary>
		/// True for the eight neighbours of a tile, not for the tile itself.
		/// </summary>
		public static bool IsAdjacent(int tile1, int tile2)
		{
			return AxisDistance(tile1, tile2) == 1;
		}

		public static int Move(int tile, Direction direction)
		{
			return Move(tile, (int) direction);
		}

		public static int Move(int tile, int direction)
		{
			GetCoordinates(tile, out int x, out int y);
			Move(ref x, ref y, direction);
			return GetIndex(x, y);
		}

		public static void Move(ref int x, ref int y, int direction)
		{
			x += dirX[direction];
			y += dirY[direction];
		}

		public static Direction InvertDirection(Direction direction)
		{
			return (Direction) InvertDirection((byte) direction);
		}

		public static byte InvertDirection(byte direction)
		{
			// Straight directions turn by two; the diagonals come in opposite pairs (4, 5) and (6, 7).
			return direction < 4 ? (byte) ((direction + 2) % 4) : (byte) (direction ^ 1);
		}

		/// <summary>
		/// Direction of a neighbour; 255 when the tiles are not neighbours.
		/// </summary>
		public static byte GetDirection(int fromTile, int toTile)
		{
			GetCoordinates(fromTile, out int fromX, out int fromY);
			GetCoordinates(toTile, out int toX, out int toY);
			return (byte) GetDirection(fromX, fromY, toX, toY);
		}

		public static Direction GetDirection(int fromX, int fromY, int toX, int toY)
		{
			int dx = toX - fromX;
			int dy = toY - fromY;
			for (int i = 0; i < 8; i++)
			{
				if (dirX[i] == dx && dirY[i] == dy)
				{
					return (Direction) i;
				}
			}

			return (Direction) byte.MaxValue;
		}

		/// <summary>
		/// Direction of the step from one tile toward another at any distance: straight when the
		/// tiles share a row or column, else the diagonal of the signs.
		/// </summary>
		public static byte GetDirectionNonAdjacent(int fromTile, int toTile)
		{
			GetCoordinates(fromTile, out int fromX, out int fromY);
			GetCoordinates(toTile, out int toX, out int toY);
			int dx = Math.Sign(toX - fromX);
			int dy = Math.Sign(toY - fromY);
			return (byte) GetDirection(0, 0, dx, dy);
		}

		/// <summary>
		/// The straight direction a rotation faces; direction 2 faces forward (+z).
		/// </summary>
		public static byte GetDirection(Quaternion rotation)
		{
			float angle = rotation.eulerAngles.y;
			int quarter = Mathf.RoundToInt(angle / 90f);
			return (byte) (((2 - quarter) % 4 + 4) % 4);
		}

		public static Quaternion GetRotation(byte direction)
		{
			return Quaternion.Euler(0f, 90f * (2 - direction % 4), 0f);
		}

		public static Quaternion GetRotation(Direction direction)
		{
			return GetRotation((byte) direction);
		}

		public static byte GetConnectivity(int fromTile, int toTile)
		{
			byte direction = GetDirection(fromTile, toTile);
			return direction < 8 ? (byte) (1 << direction) : (byte) 0;
		}

		public static Direction[] GetDirsFromConnectivity(byte connectivity)
		{
			var result = new List<Direction>(8);
			for (int i = 0; i < 8; i++)
			{
				if ((connectivity & (1 << i)) != 0)
				{
					result.Add((Direction) i);
				}
			}

			return result.ToArray();
		}

		public static int GetDirCountFromConnectivity(byte connectivity)
		{
			int count = 0;
			for (int i = 0; i < 8; i++)
			{
				if ((connectivity & (1 << i)) != 0)
				{
					count++;
				}
			}

			return count;
		}

		public static byte GetConnectivityFromDirs(IEnumerable<Direction> dirs)
		{
			int connectivity = 0;
			foreach (Direction direction in dirs)
			{
				connectivity |= 1 << (int) direction;
			}

			return (byte) connectivity;
		}

		/// <summary>
		/// Ground position of a tile centre.
		/// </summary>
		public static Vector3 GetPosition(int tile)
		{
			GetCoordinates(tile, out int x, out int y);
			return new Vector3(x, World.Height.GetHeightFloatTile(tile), y);
		}

		/// <summary>
		/// Tile centre at the average height of the tile's corners.
		/// </summary>
		public static Vector3 GetPositionTileCenter(int tile)
		{
			GetCoordinates(tile, out int x, out int y);
			return new Vector3(x, World.Height.GetAverageHeightFloatTile(tile), y);
		}

		/// <summary>
		/// Fills result with every tile of the rectangle spanned by two corner tiles.
		/// </summary>
		public static void GetAllTilesRect(int tile1, int tile2, ICollection<int> result)
		{
			GetCoordinates(tile1, out int x1, out int y1);
			GetCoordinates(tile2, out int x2, out int y2);
			for (int y = Mathf.Min(y1, y2); y <= Mathf.Max(y1, y2); y++)
			{
				for (int x = Mathf.Min(x1, x2); x <= Mathf.Max(x1, x2); x++)
				{
					result.Add(GetIndex(x, y));
				}
			}
		}

		/// <summary>
		/// The world border a tile lies closest to.
		/// </summary>
		public static Direction GetBorderDir(int tile)
		{
			Direction best = directions[0];
			int bestDistance = int.MaxValue;
			for (int i = 0; i < 4; i++)
			{
				int distance = DistanceToBorder(tile, directions[i]);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = directions[i];
				}
			}

			return best;
		}

		public static int DistanceToBorder(int tile, Direction border)
		{
			GetCoordinates(tile, out int x, out int y);
			switch ((int) border)
			{
				case 0: return y;
				case 1: return World.Size - 1 - x;
				case 2: return World.Size - 1 - y;
				case 3: return x;
			}

			throw new ArgumentOutOfRangeException(nameof(border), border, "Not a straight direction.");
		}

		/// <summary>
		/// A random tile along a border, at most maxDistance tiles inside it.
		/// </summary>
		public static int GetRandomTileOnBorder(Direction border, bool deterministic, int maxDistance)
		{
			int along = NextRandom(deterministic, 0, World.Size);
			int depth = NextRandom(deterministic, 0, maxDistance + 1);
			switch ((int) border)
			{
				case 0: return GetIndex(along, depth);
				case 1: return GetIndex(World.Size - 1 - depth, along);
				case 2: return GetIndex(along, World.Size - 1 - depth);
				case 3: return GetIndex(depth, along);
			}

			throw new ArgumentOutOfRangeException(nameof(border), border, "Not a straight direction.");
		}

		static int NextRandom(bool deterministic, int min, int max)
		{
			return deterministic ? ManagerBehaviour<World>.instance.deterministicRandom.Next(min, max) : UnityEngine.Random.Range(min, max);
		}

		static Int2[] CreateOffsets(int count)
		{
			var offsets = new Int2[count];
			for (int i = 0; i < count; i++)
			{
				offsets[i] = new Int2(dirX[i], dirY[i]);
			}

			return offsets;
		}

		static Direction[] CreateDirections()
		{
			var result = new Direction[8];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (Direction) i;
			}

			return result;
		}
	}
}
