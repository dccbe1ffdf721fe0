using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Every region of the world and which region each tile belongs to.
	/// </summary>
	[SavegameManagerObject]
	public class RegionManager : ManagerBehaviour<RegionManager>
	{
		public Region regionPrefab;

		/// <summary>
		/// Products that are only found in water; they are not listed as a region's land resources.
		/// </summary>
		[GameDataObjectProperty(typeof(ProductDefinition))]
		public List<ProductDefinition> waterResources = new List<ProductDefinition>();

		[SavegameEntityList]
		private readonly List<Region> _regions = new List<Region>();
		private Region[] _regionByTile;

		public ReadOnlyList<Region> regions => new ReadOnlyList<Region>(_regions);
		public int regionCount => _regions.Count;

		public Region CreateRegion(string regionName, int center, IEnumerable<int> tiles, IEnumerable<RegionBorder> borders)
		{
			Region region = regionPrefab ? Instantiate(regionPrefab, transform) : new GameObject("Region").AddComponent<Region>();
			region.name = string.IsNullOrEmpty(regionName) ? $"Region {_regions.Count}" : regionName;
			region.transform.SetParent(transform, false);
			region.Initialize(regionName, center, tiles, borders);

			if (_regionByTile == null || _regionByTile.Length != World.SizeIndex)
			{
				_regionByTile = new Region[World.SizeIndex];
			}

			foreach (int tile in region.tiles)
			{
				_regionByTile[tile] = region;
			}

			_regions.Add(region);
			return region;
		}

		/// <summary>
		/// Null for tiles outside the world or outside every region.
		/// </summary>
		public Region GetRegionByTile(int tileIndex)
		{
			if (_regionByTile == null || !Tile.IsValid(tileIndex))
			{
				return null;
			}

			return _regionByTile[tileIndex];
		}
	}
}
