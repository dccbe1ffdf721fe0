/*
 * Wormhole construction entry for one network tier and wormhole type. With a one-way config its
 * name, description and images come from that config; otherwise they come from the base. isActive
 * is true only while the wormhole build mode runs with this entry's network, tier, type and
 * one-way flag, the same values StartBuildMode passes in.
 */
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tunnel entry: starts the wormhole build mode for the network, tier and wormhole type.
	/// Passing oneWay swaps in the one-way texts and images and builds one-way tunnels.
	/// </summary>
	public class TunnelConstructionBarMenuEntryViewModel : ConnectivityNetworkConstructionBarMenuEntryViewModel
	{
		private readonly WormholeType _type;

		private readonly ConnectivityNetworkUiConfig.OneWayConfig _oneWay;

		public TunnelConstructionBarMenuEntryViewModel(ConnectivityNetworkUiConfig network, ConnectivityNetworkUiConfig.TierConfig tier, WormholeType type = WormholeType.TUNNEL, ConnectivityNetworkUiConfig.OneWayConfig oneWay = null) : base(network, tier)
		{
			_type = type;
			_oneWay = oneWay;
		}

		public override Sprite image => _oneWay != null ? _oneWay.image : base.image;

		/// <summary>
		/// A one-way entry without its own locked image reuses its one-way image, and
		/// desaturateLockedImage is then true so that image is shown desaturated instead.
		/// </summary>
		public override Sprite lockedImage => _oneWay != null ? (_oneWay.imageLocked != null ? _oneWay.imageLocked : image) : base.lockedImage;

		public override bool desaturateLockedImage => _oneWay != null ? _oneWay.imageLocked == null : base.desaturateLockedImage;

		public override string name => _oneWay != null ? _oneWay.displayName : base.name;

		public override string description => _oneWay != null ? _oneWay.description : base.description;

		public override bool isActive
		{
			get
			{
				BuildModeConnectivityWormholes mode = BuildModeConnectivityWormholes.instance;
				return mode.enabled && mode.network == network.network && mode.tier == tier.tier && mode.wormholeType == _type && mode.oneWay == (_oneWay != null);
			}
		}

		/// <summary>
		/// Without a local player the entry is never locked.
		/// </summary>
		public override bool isLocked => Player.localPlayer != null && !Player.localPlayer.techTreeLogistics.tunnelsAndBridgesUnlocked;

		protected override int GetCost()
		{
			// With no TunnelBridgeModule on the reality layer the cost is 0. Otherwise it is the
			// per-tile cost times the multiplier, rounded, e.g. 40 × 1.25 = 50.
			TunnelBridgeModule module = network.network.realityLayer.GetComponent<TunnelBridgeModule>();
			if (!module)
			{
				return 0;
			}
			return Mathf.RoundToInt((float)(module.tunnelTileCost * Player.localPlayer.techTreeLogistics.GetWormholeCostMultiplier()));
		}

		protected override void StartBuildMode()
		{
			BuildModeConnectivityWormholes.instance.PrepareAndStartMode(network.network, _type, tier.tier, _oneWay != null);
		}
	}
}
