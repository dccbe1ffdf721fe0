/*
 * Menu entry that starts the tunnels-and-bridges build mode for one network tier, in normal form
 * or, when a one-way config is given, in one-way form. With a one-way config the texts and images
 * come from it; otherwise the base entry supplies them. The lock state follows the player's
 * tunnels-and-bridges unlock, and the cost comes from the network's TunnelBridgeModule.
 */
using UnityEngine;

namespace BelnoTor
{
	public class OverpassesConstructionBarMenuEntryViewModel : ConnectivityNetworkConstructionBarMenuEntryViewModel
	{
		/// <summary>
		/// Null selects the two-way form; non-null selects one-way in every override and in
		/// StartBuildMode.
		/// </summary>
		private ConnectivityNetworkUiConfig.OneWayConfig _oneWay;

		public OverpassesConstructionBarMenuEntryViewModel(ConnectivityNetworkUiConfig network, ConnectivityNetworkUiConfig.TierConfig tier, ConnectivityNetworkUiConfig.OneWayConfig oneWay = null) : base(network, tier)
		{
			_oneWay = oneWay;
		}

		public override Sprite image
		{
			get
			{
				if (_oneWay != null)
				{
					return _oneWay.image;
				}
				return base.image;
			}
		}

		public override Sprite lockedImage
		{
			get
			{
				if (_oneWay != null)
				{
					if (!(_oneWay.imageLocked != null))
					{
						return image;
					}
					return _oneWay.imageLocked;
				}
				return base.lockedImage;
			}
		}

		public override bool desaturateLockedImage
		{
			get
			{
				if (_oneWay != null)
				{
					return _oneWay.imageLocked == null;
				}
				return base.desaturateLockedImage;
			}
		}

		public override string name
		{
			get
			{
				if (_oneWay != null)
				{
					return _oneWay.displayName;
				}
				return base.name;
			}
		}

		public override string description
		{
			get
			{
				if (_oneWay != null)
				{
					return _oneWay.description;
				}
				return base.description;
			}
		}

		public override bool isActive
		{
			get
			{
				if (BuildModeOverPasses.instance.enabled && BuildModeOverPasses.instance.network == network.network && BuildModeOverPasses.instance.tier == tier.tier)
				{
					// Active only when the overpass mode uses this network and tier and its
					// one-way flag matches this entry's form, so the two forms of one tier are
					// never active together.
					return BuildModeOverPasses.instance.oneWay == (_oneWay != null);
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
					return !Player.localPlayer.techTreeLogistics.tunnelsAndBridgesUnlocked;
				}
				return false;
			}
		}

		protected override int GetCost()
		{
			// The cost is the bridge tile cost times the wormhole multiplier, rounded; e.g. 100 ×
			// 0.75 gives 75. With no module on the network's reality layer the cost is 0.
			TunnelBridgeModule tunnelBridgeModule = network.network.realityLayer.GetComponent<TunnelBridgeModule>();
			if (!tunnelBridgeModule)
			{
				return 0;
			}
			double wormholeCostMultiplier = Player.localPlayer.techTreeLogistics.GetWormholeCostMultiplier();
			return Mathf.RoundToInt((float)(tunnelBridgeModule.bridgeTileCost * wormholeCostMultiplier));
		}

		protected override void StartBuildMode()
		{
			BuildModeOverPasses.instance.PrepareAndStartMode(network.network, name, tier.tier, _oneWay != null);
		}
	}
}
