/*
 * Backs a region tab in a building panel with the region's tile count, its non-water resources,
 * and flags that pick which permit message or action the local player sees. Those cases are: no
 * HQ, permit already owned, auctions locked, start an auction, auction cooldown, or buy the permit
 * from another player whose HQ is elsewhere. Most values are recomputed on every read from
 * PermitManager, AuctionsManager and the region; only the resource list is cached. The actions
 * start a permit auction, open the auction panel, or send a purchase offer to the owner's AI
 * agent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[LocalizedType]
	public class RegionTabViewModel : BuildingPanelModuleViewModel
	{
		[GameDataObjectProperty(typeof(PermitType))]
		public PermitType fullPermit;

		/// <summary>
		/// Built on the first read that has a region and never rebuilt afterwards.
		/// </summary>
		private List<ProductDefinition> _availableResources;

		public Region region => building?.region;

		public int tileCount => region?.tiles.count ?? 0;

		public List<ProductDefinition> availableResources
		{
			get
			{
				if (!region)
				{
					// Without a region this returns null rather than an empty list.
					return null;
				}
				if (_availableResources == null)
				{
					_availableResources = new List<ProductDefinition>();
					foreach (ProductDefinition resource in region.availableResources.Keys)
					{
						// Resources in RegionManager's water list are left out; the rest are
						// sorted by name, ignoring case.
						if (!ManagerBehaviour<RegionManager>.instance.waterResources.Contains(resource))
						{
							_availableResources.Add(resource);
						}
					}
					_availableResources.Sort((ProductDefinition x, ProductDefinition y) => string.Compare(x.productName, y.productName, System.StringComparison.OrdinalIgnoreCase));
				}
				return _availableResources;
			}
		}

		public bool localPlayerHqBuilt => Player.localPlayer.hqBuilt;

		public bool noHeadquartersUiVisible => !localPlayerHqBuilt;

		public bool ownsFullPermit
		{
			get
			{
				if (region != null)
				{
					return ManagerBehaviour<PermitManager>.instance.OwnsPermitForRegion(Player.localPlayer, region, fullPermit);
				}
				return false;
			}
		}

		public bool permitAlreadyOwnedUiVisible => !noHeadquartersUiVisible && ownsFullPermit;

		public bool auctionIsLockedByAssistant
		{
			get
			{
				if (ManagerBehaviour<Campaign.CampaignController>.instance)
				{
					return ManagerBehaviour<Campaign.CampaignController>.instance.auctionsRestricted;
				}
				return false;
			}
		}

		/// <summary>
		/// Shown only when the assistant lock is the only reason; the HQ, owned-permit and AI-HQ
		/// messages take priority.
		/// </summary>
		public bool auctionIsLockedByAssistantUiVisible => auctionIsLockedByAssistant && !aiHasHQInThisRegion && !noHeadquartersUiVisible && !permitAlreadyOwnedUiVisible;

		/// <summary>
		/// Any single reason blocks both starting an auction and showing the start-auction UI.
		/// </summary>
		public bool cannotAuctionOrPurchasePermitUiVisible => noHeadquartersUiVisible || permitAlreadyOwnedUiVisible || auctionIsLockedByAssistant || aiHasHQInThisRegion;

		public bool aiHasHQInThisRegion
		{
			get
			{
				if (region == null)
				{
					return false;
				}
				// Returns false when the full permit's owner is not an IPlayer or is the local
				// player. Otherwise it is true only when that player has an HQ inside this region.
				if (!(ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region, fullPermit) is IPlayer player) || player == Player.localPlayer)
				{
					return false;
				}
				if (!player.hqBuilt)
				{
					return false;
				}
				return player.hq.region == region;
			}
		}

		public bool startAuctionUiVisible
		{
			get
			{
				// Starting an auction needs the local HQ, no current owner of the full permit, and
				// none of the blocking reasons.
				if (localPlayerHqBuilt && ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region, fullPermit) == null)
				{
					return !cannotAuctionOrPurchasePermitUiVisible;
				}
				return false;
			}
		}

		public bool permitAlreadyAuctionedUiVisible => ManagerBehaviour<AuctionsManager>.instance.HasPermitAuction(region, fullPermit);

		private float startingBid
		{
			get
			{
				if (!(region != null))
				{
					return 0;
				}
				return ManagerBehaviour<PermitManager>.instance.GetPermitCost(region, fullPermit);
			}
		}

		public string regionWorth
		{
			get
			{
				if (!region)
				{
					return "0";
				}
				IActor permitOwner = ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region);
				// Uses the owner of any permit in the region, not only the full permit. If the
				// owner has both CompanyStats and RegionPurchaseAgent, the worth is their computed
				// region value; otherwise it is the full-permit cost.
				if (permitOwner != null && permitOwner.Get<CompanyStats>() && permitOwner.Get<RegionPurchaseAgent>())
				{
					return Currency.ToString(permitOwner.Get<CompanyStats>().ComputeRegionValue(region, permitOwner.Get<RegionPurchaseAgent>().assetsValueMultiplier));
				}
				return Currency.ToString(ManagerBehaviour<PermitManager>.instance.GetPermitCost(region, fullPermit));
			}
		}

		public string startingBidCurrencyString => Currency.ToString(startingBid);

		public bool canAffordStartingBid => Player.localPlayer.money.CanPayWithoutGoingNegative(startingBid);

		public int permitAuctionCooldown
		{
			get
			{
				if (!(region != null))
				{
					return 0;
				}
				return region.permitAuctionCooldown;
			}
		}

		public bool permitAuctionCooldownUiVisible
		{
			get
			{
				// The cooldown message appears only when no auction for this permit is running.
				if (!permitAlreadyAuctionedUiVisible)
				{
					return permitAuctionCooldown > 0;
				}
				return false;
			}
		}

		public bool cannotAffordStartingBidUiVisible
		{
			get
			{
				// The affordability warning is suppressed while an auction is running or a
				// cooldown is showing.
				if (!permitAlreadyAuctionedUiVisible && !permitAuctionCooldownUiVisible)
				{
					return !canAffordStartingBid;
				}
				return false;
			}
		}

		public bool purchasePermitUiVisible
		{
			get
			{
				if (region == null)
				{
					return false;
				}
				if (!localPlayerHqBuilt)
				{
					return false;
				}
				// Purchase is offered only when the full permit is held by a player other than the
				// local one, and that player has an HQ in a different region.
				if (!(ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region, fullPermit) is IPlayer player))
				{
					return false;
				}
				if (!player.hqBuilt)
				{
					return false;
				}
				if (player.hq.region == region)
				{
					return false;
				}
				return player != Player.localPlayer;
			}
		}

		public float permitPurchaseCost
		{
			get
			{
				if (region == null)
				{
					return 0f;
				}
				IActor permitOwner = ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region);
				if (permitOwner == null)
				{
					return 0f;
				}
				// Uses the same formula as regionWorth but without the component checks, so the
				// owner must have CompanyStats and RegionPurchaseAgent. Zero is returned when
				// there is no region or owner.
				return permitOwner.Get<CompanyStats>().ComputeRegionValue(region, permitOwner.Get<RegionPurchaseAgent>().assetsValueMultiplier);
			}
		}

		public string permitPurchaseCostCurrencyString => Currency.ToString(permitPurchaseCost);

		public bool canAffordPurchaseCost => Player.localPlayer.money.CanPayWithoutGoingNegative(permitPurchaseCost);

		public int purchasePermitCooldown
		{
			get
			{
				if (!(region != null))
				{
					return 0;
				}
				return region.permitPurchaseCooldown;
			}
		}

		public bool purchasePermitCooldownUiVisible => purchasePermitCooldown > 0;

		public bool cannotAffordPurchaseCostUiVisible
		{
			get
			{
				// The affordability warning is hidden while the purchase cooldown is above zero.
				if (!purchasePermitCooldownUiVisible)
				{
					return !canAffordPurchaseCost;
				}
				return false;
			}
		}

		public void LookAtResource(ProductDefinition product)
		{
			// Moves the camera at once to the closest tile holding the product; nothing happens if
			// none is found.
			if (region.TryGetClosestResource(product, out var closestTile))
			{
				ManagerBehaviour<CameraManager>.instance.LookAt(closestTile, LookAtMovementType.IMMEDIATE, 1f);
			}
		}

		public void AuctionPermit()
		{
			ManagerBehaviour<PermitManager>.instance.AuctionPermit(Player.localPlayer, region, fullPermit);
		}

		public void OpenAuction()
		{
			ManagerBehaviour<AuctionUIPanel>.instance.Open();
		}

		public void MakePermitPurchaseOffer()
		{
			if (!(region == null))
			{
				// Requires the owner to have both AiPlayerRegionPurchaseAgent and CompanyStats.
				// The offer is the region value computed with the AI agent's multiplier, and that
				// agent decides on it.
				IActor permitOwner = ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region);
				AiPlayerRegionPurchaseAgent aiPlayerRegionPurchaseAgent = permitOwner.Get<AiPlayerRegionPurchaseAgent>();
				int regionValue = permitOwner.Get<CompanyStats>().ComputeRegionValue(region, aiPlayerRegionPurchaseAgent.assetsValueMultiplier);
				aiPlayerRegionPurchaseAgent.EvaluatePermitPurchaseOffer(region, Player.localPlayer, regionValue);
			}
		}
	}
}
