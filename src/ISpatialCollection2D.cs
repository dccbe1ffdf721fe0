using System;

namespace BelnoTor
{
	/// <summary>
	/// Items placed on tiles, searchable by tile and by distance.
	/// </summary>
	public interface ISpatialCollection2D<T>
	{
		void Insert(T item);

		void Remove(T item);

		/// <summary>
		/// The item on the tile, or the default when there is none.
		/// </summary>
		T Get(int tile);

		/// <summary>
		/// True when an item within radius tiles of tile passes the predicate.
		/// </summary>
		bool Any(int tile, float radius, Func<T, bool> predicate);
	}
}
