using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A part of the map that a permit is sold for: its tiles, centre, borders, resource sites, the
	/// regional building and the settlement living there. A savegame makes it again from its name,
	/// centre and tiles, its borders worked out from the tiles as an imported world's are.
	/// </summary>
	[SavegameEntityObject]
	public class Region : MonoBehaviour
	{
		[SavegameConstructorParams]
		private object[] _constructorParams;

		[SavegameSerialized]
		public string regionName;

		[SavegameSerialized]
		public int center;

		[SavegameSerialized]
		public Building regionalBuilding;

		[SavegameSerialized]
		public SettlementBase settlement;

		[SavegameSerialized]
		public int permitPurchaseCooldown;

		[SavegameSerialized]
		public int permitAuctionCooldown;

		[SavegameSerialized]
		private List<int> _tiles = new List<int>();

		private HashSet<int> _tileSet = new HashSet<int>();

		public ReadOnlyList<int> tiles => new ReadOnlyList<int>(_tiles);
		public List<RegionBorder> borders { get; } = new List<RegionBorder>();

		[field: SavegameSerialized]
		public List<ResourceSite> resourceSites { get; } = new List<ResourceSite>();

		/// <summary>
		/// Raw products found in the region's resource sites, with the number of sites of each.
		/// </summary>
		public Dictionary<ProductDefinition, int> availableResources { get; } = new Dictionary<ProductDefinition, int>();

		public int landTileCount { get; private set; }

		public void Initialize(string regionName, int center, IEnumerable<int> tiles, IEnumerable<RegionBorder> borders)
		{
			this.regionName = regionName;
			this.center = center;
			foreach (int tile in tiles)
			{
				AddTile(tile);
			}

			this.borders.AddRange(borders);
			_constructorParams = new object[] { regionName, center, _tiles.ToArray() };
		}

		[SavegameEntityConstructor]
		public static Region Create(string regionName, int center, int[] tiles)
		{
			var region = new WGRegionData(Tile.GetCoordinates(center));
			foreach (int tile in tiles)
			{
				region.AddTile(tile);
			}

			region.GenerateBorders(0.5f);
			return ManagerBehaviour<RegionManager>.instance.CreateRegion(regionName, center, tiles, region.borders);
		}

		/// <summary>
		/// The loaded resource sites have found their nodes again; they join the region.
		/// </summary>
		private void InitializeAfterSavegameLoad()
		{
			foreach (ResourceSite site in resourceSites)
			{
				site.Initialize(this, true);
			}

			FindAvailableResources();
		}

		public bool Contains(int tile)
		{
			return _tileSet.Contains(tile);
		}

		public bool ContainsTile(int tile)
		{
			return _tileSet.Contains(tile);
		}

		public void AddTile(int tile)
		{
			if (_tileSet.Add(tile))
			{
				_tiles.Add(tile);
				if (!World.Water.IsWater(tile))
				{
					landTileCount++;
				}
			}
		}

		public void AddResourceSite(ResourceSite site)
		{
			site.Initialize(this, false);
			resourceSites.Add(site);
		}

		/// <summary>
		/// Counts the sites per product that still have nodes; touches only this region's state.
		/// </summary>
		public void FindAvailableResources()
		{
			availableResources.Clear();
			foreach (ResourceSite site in resourceSites)
			{
				if (site.nodes.Count == 0 || !site.product)
				{
					continue;
				}

				availableResources.TryGetValue(site.product, out int count);
				availableResources[site.product] = count + 1;
			}
		}

		public bool IsResourceAvailable(ProductDefinition product)
		{
			return availableResources.ContainsKey(product);
		}

		public bool IsAnyResourceAvailable()
		{
			return availableResources.Count > 0;
		}

		/// <summary>
		/// The centre of the site of that product closest to the region centre.
		/// </summary>
		public bool TryGetClosestResource(ProductDefinition product, out int closestTile)
		{
			closestTile = -1;
			int bestDistance = int.MaxValue;
			foreach (ResourceSite site in resourceSites)
			{
				if (site.product != product || site.nodes.Count == 0)
				{
					continue;
				}

				int distance = Tile.DistanceSq(center, site.center);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					closestTile = site.center;
				}
			}

			return closestTile >= 0;
		}
	}
}
