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
	}
}
