/*
 * Menu entry for the two-way form of one connectivity network tier. It is active only while
 * network build mode runs this network and tier without the one-way flag, and locked until the
 * tier is unlocked in the logistics tech tree. Its cost is the tier's base cost times the tech
 * tree's multiplier, rounded.
 */
using UnityEngine;

namespace BelnoTor
{
	public class StandardNetworkConstructionBarMenuEntryViewModel : ConnectivityNetworkConstructionBarMenuEntryViewModel
	{
		public override bool isActive
		{
			get
			{
				if (BuildModeConnectivityNetwork.instance.enabled && BuildModeConnectivityNetwork.instance.network == network.network && BuildModeConnectivityNetwork.instance.tier == tier.tier)
				{
					return !BuildModeConnectivityNetwork.instance.oneWay;
				}
				return false;
			}
		}

		public override bool isLocked
		{
			get
			{
				if (Player.localPlayer != null)
				{
					return !Player.localPlayer.techTreeLogistics.IsNetworkTierUnlocked(network.network, tier.tier);
				}
				return false;
			}
		}

		public virtual bool isOneWay => false;

		public StandardNetworkConstructionBarMenuEntryViewModel(ConnectivityNetworkUiConfig network, ConnectivityNetworkUiConfig.TierConfig tier) : base(network, tier)
		{
		}

		protected override int GetCost()
		{
			// Example: tier cost 20 with multiplier 1.5 gives 30. Unlike isLocked, this reads
			// Player.localPlayer without a null check, so a local player must exist.
			return Mathf.RoundToInt((float)(tier.cost * Player.localPlayer.techTreeLogistics.GetNetworkCostMultiplier(network.network, tier.tier)));
		}

		protected override void StartBuildMode()
		{
			BuildModeConnectivityNetwork.instance.PrepareAndStartMode(network.network, name, tier.tier, oneWay: false);
		}
	}
}
