using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Searches over a spatial collection.
	/// </summary>
	public static class SpatialCollectionExt
	{
		/// <summary>
		/// Adds every item within range tiles of the tile to result.
		/// </summary>
		public static void SearchObjects<T>(ISpatialCollection2D<T> collection, int tile, float range, List<T> result)
		{
			collection.Any(tile, range, item =>
			{
				result.Add(item);
				return false;
			});
		}
	}
}
