using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Who holds which permit for which region. A permit lets its holder build in the region; the
	/// full permit covers every kind. With permit management off, everyone may build everywhere.
	/// </summary>
	[SavegameManagerObject]
	public class PermitManager : ManagerBehaviour<PermitManager>, IWorldReadyListener
	{
		[GameDataObjectProperty(typeof(PermitType))]
		public PermitType fullPermit;

		[SavegameSerialized]
		public bool permitManagementEnabled = true;

		/// <summary>
		/// Price of a permit per land tile of the region.
		/// </summary>
		public float costPerTile = 100f;

		/// <summary>
		/// The kind of auction a region's permit is put up in.
		/// </summary>
		[GameDataObjectProperty(typeof(AuctionDefinition))]
		public AuctionDefinition permitAuction;

		/// <summary>
		/// Days a region waits before its permit can be put up again after an auction nobody won.
		/// </summary>
		public int permitAuctionCooldown = 30;

		public event Action<Region> onRegionPermitChangeEvent;

		/// <summary>
		/// Holder of the full permit of each region.
		/// </summary>
		[SavegameSerialized]
		private Dictionary<Region, IActor> _fullPermits = new Dictionary<Region, IActor>();

		/// <summary>
		/// Holders of the other permit kinds of each region.
		/// </summary>
		[SavegameSerialized]
		private Dictionary<Region, Dictionary<PermitType, IActor>> _permits = new Dictionary<Region, Dictionary<PermitType, IActor>>();

		/// <summary>
		/// The holder of the permit (the full permit for null) for the region, null when nobody
		/// holds it. The holder of the full permit holds every other permit too.
		/// </summary>
		public IActor GetPermitOwner(Region region, PermitType permit = null)
		{
			if (!region)
			{
				return null;
			}

			if (!IsFullPermit(permit) && _permits.TryGetValue(region, out Dictionary<PermitType, IActor> holders) && holders.TryGetValue(permit, out IActor holder))
			{
				return holder;
			}

			return _fullPermits.TryGetValue(region, out IActor owner) ? owner : null;
		}

		public bool IsPermitTaken(Region region, PermitType permit = null)
		{
			return GetPermitOwner(region, permit) != null;
		}

		public bool OwnsPermitForRegion(IActor actor, Region region, PermitType permit)
		{
			if (!permitManagementEnabled)
			{
				return true;
			}

			return actor != null && Equals(GetPermitOwner(region, permit), actor);
		}

		public bool OwnsPermitForTile(IActor actor, int tile, PermitType permit)
		{
			return OwnsPermitForRegion(actor, ManagerBehaviour<RegionManager>.instance.GetRegionByTile(tile), permit);
		}

		/// <summary>
		/// True when the actor holds a permit of that kind (any permit for null) in any region.
		/// </summary>
		public bool HasAnyPermits(IActor actor, PermitType permit)
		{
			foreach (IActor owner in _fullPermits.Values)
			{
				if (Equals(owner, actor))
				{
					return true;
				}
			}

			foreach (Dictionary<PermitType, IActor> holders in _permits.Values)
			{
				foreach (KeyValuePair<PermitType, IActor> holder in holders)
				{
					if (Equals(holder.Value, actor) && (!permit || holder.Key == permit))
					{
						return true;
					}
				}
			}

			return false;
		}

		public void GrantPermitToActor(Region region, PermitType permit, IActor actor)
		{
			if (!region)
			{
				return;
			}

			if (IsFullPermit(permit))
			{
				_fullPermits[region] = actor;
			}
			else
			{
				if (!_permits.TryGetValue(region, out Dictionary<PermitType, IActor> holders))
				{
					holders = new Dictionary<PermitType, IActor>();
					_permits[region] = holders;
				}

				holders[permit] = actor;
			}

			onRegionPermitChangeEvent?.Invoke(region);
		}

		/// <summary>
		/// Hands the region's full permit, and the other permits its holder has there, to the actor.
		/// </summary>
		public void TransferPermit(Region region, IActor actor)
		{
			if (!region)
			{
				return;
			}

			IActor oldOwner = GetPermitOwner(region);
			_fullPermits[region] = actor;
			if (_permits.TryGetValue(region, out Dictionary<PermitType, IActor> holders))
			{
				foreach (PermitType key in new List<PermitType>(holders.Keys))
				{
					if (Equals(holders[key], oldOwner))
					{
						holders[key] = actor;
					}
				}
			}

			onRegionPermitChangeEvent?.Invoke(region);
		}

		private bool IsFullPermit(PermitType permit)
		{
			return !permit || permit == fullPermit;
		}

		public float GetPermitCost(Region region, PermitType permit = null)
		{
			return region ? region.landTileCount * costPerTile : 0f;
		}

		/// <summary>
		/// Puts a free permit of the region up for auction, sold by the State. The actor who puts
		/// it up opens the bidding at the permit's cost; without the money the auction is not held.
		/// </summary>
		public void AuctionPermit(IActor actor, Region region, PermitType permit)
		{
			if (!region || IsPermitTaken(region, permit) || region.permitAuctionCooldown > 0 || AuctionsManager.instance.HasPermitAuction(region, permit))
			{
				return;
			}

			AssetsAuctionReward reward = new AssetsAuctionReward();
			reward.regions.Add(region);
			reward.permitType = permit;

			Auction auction = permitAuction.GenerateAuction(permitAuction.duration, Mathf.RoundToInt(GetPermitCost(region, permit)), State.instance, reward);
			auction.SetDescription(region.regionName);
			if (auction.MakeBid(actor, out Bid _))
			{
				AuctionsManager.instance.EnqueueAuction(auction);
			}
		}

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			TimeManager.instance.onDayEnd += OnDayEnd;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (TimeManager.instance)
			{
				TimeManager.instance.onDayEnd -= OnDayEnd;
			}
		}

		/// <summary>
		/// The regions' auction and purchase cooldowns count down by a day.
		/// </summary>
		private void OnDayEnd(GameDate date)
		{
			foreach (Region region in ManagerBehaviour<RegionManager>.instance.regions)
			{
				region.permitAuctionCooldown = Mathf.Max(0, region.permitAuctionCooldown - 1);
				region.permitPurchaseCooldown = Mathf.Max(0, region.permitPurchaseCooldown - 1);
			}
		}

		/// <summary>
		/// Terraforming is allowed where the actor may build.
		/// </summary>
		public bool CanTerraformAt(IActor actor, int tile)
		{
			return OwnsPermitForTile(actor, tile, fullPermit);
		}
	}
}
