using System.Collections.Generic;

namespace BelnoTor
{
	public static class PathHelper
	{
		public enum MakePathOptions
		{
			INCLUDE_CORNERS,
			DO_NOT_INCLUDE_CORNERS
		}

		/// <summary>
		/// Adds the tiles on the border of the rectangle as one path going round it: the south
		/// side west to east, the east side south to north, the north side east to west, then the
		/// west side north to south. Without corners each side holds only the tiles between them.
		/// </summary>
		public static void MakePath(int minX, int minY, int maxX, int maxY, List<int> result, MakePathOptions options)
		{
			bool corners = options == MakePathOptions.INCLUDE_CORNERS;
			int start = corners ? 0 : 1;
			for (int x = minX + start; x < maxX; x++)
			{
				result.Add(Tile.GetIndex(x, minY));
			}
			for (int y = minY + start; y < maxY; y++)
			{
				result.Add(Tile.GetIndex(maxX, y));
			}
			for (int x = maxX - start; x > minX; x--)
			{
				result.Add(Tile.GetIndex(x, maxY));
			}
			for (int y = maxY - start; y > minY; y--)
			{
				result.Add(Tile.GetIndex(minX, y));
			}
		}

		/// <summary>
		/// Adds the tiles on the straight line from one end of a wormhole (bridge or tunnel) to the
		/// other, from start to end, with or without the two ends.
		/// </summary>
		public static void GetTilesInbetweenWormhole(int start, int end, bool excludeEnds, List<int> result)
		{
			Tile.GetCoordinates(start, out int startX, out int startY);
			Tile.GetCoordinates(end, out int endX, out int endY);
			int stepX = System.Math.Sign(endX - startX);
			int stepY = System.Math.Sign(endY - startY);
			int count = System.Math.Max(System.Math.Abs(endX - startX), System.Math.Abs(endY - startY));
			for (int i = excludeEnds ? 1 : 0; i <= (excludeEnds ? count - 1 : count); i++)
			{
				result.Add(Tile.GetIndex(startX + i * stepX, startY + i * stepY));
			}
		}
	}
}
