using System.Collections.Generic;
using System.Linq;

namespace BelnoTor
{
	/// <summary>
	/// The regions an AI player lays out its production zones in: an industrial zone around the
	/// region's road nearest its centre and a rural zone at the far side of the region. The zones are ready to be
	/// built in once the player has its headquarters.
	/// </summary>
	public class AiPlayerZoneManager : AiPlayerComponent
	{
		private readonly List<Region> _regions = new List<Region>();
		private readonly Dictionary<Region, RegionZones> _zones = new Dictionary<Region, RegionZones>();

		private void Start()
		{
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<AuctionWonEvent>(this, OnAuctionWon);
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<EventDispatcher>.instance)
			{
				ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<AuctionWonEvent>(this);
			}
		}

		/// <summary>
		/// A region whose full permit the player wins in an auction becomes one of its regions.
		/// </summary>
		private void OnAuctionWon(AuctionWonEvent won)
		{
			if (won.actor != (IActor) player || !(won.auction.reward is AssetsAuctionReward reward))
			{
				return;
			}
			foreach (Region region in reward.regions)
			{
				if (PermitManager.instance.GetPermitOwner(region) == (IActor) player && !player.ownedRegions.Contains(region))
				{
					player.AddRegion(region);
				}
			}
		}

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
		/// The ready zone of the region that already makes the product, the industrial zone first;
		/// a product that no zone makes yet is made in the industrial zone.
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
			else
			{
				zone = zones.industrialZone;
			}
			return true;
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

		/// <summary>
		/// The road tile of the region nearest its centre, where buildings can be connected; the
		/// centre when the region has no road.
		/// </summary>
		private int GetConnectedCenter(Region region)
		{
			ConnectivityNetwork road = ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(player.buildingQueue.network.networkName);
			int center = -1;
			foreach (int tile in region.tiles)
			{
				if (road.At(tile) && (center < 0 || Tile.DistanceSq(tile, region.center) < Tile.DistanceSq(center, region.center)))
				{
					center = tile;
				}
			}
			return center < 0 ? region.center : center;
		}

		private RegionZones LayOutZones(Region region)
		{
			int center = GetConnectedCenter(region);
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
				new RegionZone(player, region, center, radius),
				new RegionZone(player, region, farthest, radius));
		}
	}
}
