/*
 * Indexes at most one item per tile: a dictionary maps each tile to its item, and each 16-by-16
 * cell of the map lists its occupied tiles. This lets Any scan only the cells that overlap the
 * search square. Items are placed by the tile getTile returns, so an item's tile must not change
 * while it is stored.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Items on tiles, kept in square cells of the map so that searches around a tile only look at
	/// the cells nearby.
	/// </summary>
	public class SpatialGrid<T> : ISpatialCollection2D<T> where T : class
	{
		private const int CELL_SIZE = 16;

		private readonly Func<T, int> _getTile;
		private readonly Dictionary<int, T> _byTile = new Dictionary<int, T>();
		private readonly List<int>[] _cells;
		private readonly int _cellsPerRow;

		public SpatialGrid(int size, Func<T, int> getTile)
		{
			_getTile = getTile;
			// Rounded up so edge tiles still have a cell, e.g. size 100 gives 7 cells per row.
			_cellsPerRow = (size + CELL_SIZE - 1) / CELL_SIZE;
			_cells = new List<int>[_cellsPerRow * _cellsPerRow];
			for (int i = 0; i < _cells.Length; i++)
			{
				_cells[i] = new List<int>();
			}
		}

		public void Insert(T item)
		{
			int tile = _getTile(item);
			// A second item on an occupied tile replaces the first without listing the tile twice.
			if (!_byTile.ContainsKey(tile))
			{
				_cells[GetCell(tile)].Add(tile);
			}

			_byTile[tile] = item;
		}

		public void Remove(T item)
		{
			int tile = _getTile(item);
			// Only this exact stored item is removed, so removing a replaced item leaves its
			// replacement in place.
			if (_byTile.TryGetValue(tile, out T stored) && ReferenceEquals(stored, item))
			{
				_byTile.Remove(tile);
				_cells[GetCell(tile)].Remove(tile);
			}
		}

		public T Get(int tile)
		{
			return _byTile.TryGetValue(tile, out T item) ? item : null;
		}

		public bool Any(int tile, float radius, Func<T, bool> predicate)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			int reach = (int) Math.Ceiling(radius);
			// Clamped cell range of the search square, e.g. x 40 with radius 10 spans cells 1 to
			// 3.
			int minCellX = Math.Max(0, (x - reach) / CELL_SIZE);
			int maxCellX = Math.Min(_cellsPerRow - 1, (x + reach) / CELL_SIZE);
			int minCellY = Math.Max(0, (y - reach) / CELL_SIZE);
			int maxCellY = Math.Min(_cellsPerRow - 1, (y + reach) / CELL_SIZE);
			float radiusSq = radius * radius;
			for (int cellY = minCellY; cellY <= maxCellY; cellY++)
			{
				for (int cellX = minCellX; cellX <= maxCellX; cellX++)
				{
					foreach (int itemTile in _cells[cellY * _cellsPerRow + cellX])
					{
						if (Tile.DistanceSq(tile, itemTile) <= radiusSq && predicate(_byTile[itemTile]))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		private int GetCell(int tile)
		{
			Tile.GetCoordinates(tile, out int x, out int y);
			return (y / CELL_SIZE) * _cellsPerRow + x / CELL_SIZE;
		}
	}
}
