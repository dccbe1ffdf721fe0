using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The regions an AI player lays out its production zones in: an industrial zone around the
	/// region's centre and a rural zone at the far side of the region. The zones are ready to be
	/// built in once the player has its headquarters.
	/// </summary>
	public class AiPlayerZoneManager : AiPlayerComponent
	{
		private readonly List<Region> _regions = new List<Region>();
		private readonly Dictionary<Region, RegionZones> _zones = new Dictionary<Region, RegionZones>();

		public void AddRegion(Region region)
		{
			if (!_regions.Contains(region))
			{
				_regions.Add(region);
				_zones[region] = LayOutZones(region);
			}
		}

		public void RemoveRegion(Region region)
		{
			_regions.Remove(region);
			_zones.Remove(region);
		}

		public bool TryGetZones(Region region, out RegionZones zones)
		{
			return _zones.TryGetValue(region, out zones);
		}

		public bool TryGetZonesIfReady(Region region, out RegionZones zones)
		{
			if (!player.hqBuilt)
			{
				zones = null;
				return false;
			}
			return TryGetZones(region, out zones);
		}

		/// <summary>
		/// The ready zone of the region that already makes the product, the industrial zone first.
		/// </summary>
		public bool TryGetProductionZone(Region region, ProductDefinition product, out RegionZone zone)
		{
			zone = null;
			RegionZones zones;
			if (!TryGetZonesIfReady(region, out zones))
			{
				return false;
			}
			if (zones.industrialZone.GetDailyProduction(product) > 0f)
			{
				zone = zones.industrialZone;
			}
			else if (zones.ruralZone.GetDailyProduction(product) > 0f)
			{
				zone = zones.ruralZone;
			}
			return zone != null;
		}

		/// <summary>
		/// Net daily production of the product over all zones of all regions.
		/// </summary>
		public float GetDailyProduction(ProductDefinition product)
		{
			float production = 0f;
			foreach (RegionZones zones in _zones.Values)
			{
				production += zones.GetDailyProduction(product) - zones.GetDailyConsumption(product);
			}
			return production;
		}

		private RegionZones LayOutZones(Region region)
		{
			int farthest = region.center;
			foreach (int tile in region.tiles)
			{
				if (Tile.DistanceSq(tile, region.center) > Tile.DistanceSq(farthest, region.center))
				{
					farthest = tile;
				}
			}
			int radius = UnityEngine.Mathf.Max(1, UnityEngine.Mathf.CeilToInt(Tile.Distance(farthest, region.center) / 2f));
			return new RegionZones(
				new RegionZone(player, region, region.center, radius),
				new RegionZone(player, region, farthest, radius));
		}
	}
}
