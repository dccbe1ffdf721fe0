/*
 * The menu entry for the one-way form of a connectivity network, built on the network's last tier.
 * Its texts and images come from the network's oneWay config, it is locked by that config's tech
 * unlock, and it starts network build mode with the one-way flag set.
 */
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	public class OneWayConstructionBarMenuEntryViewModel : StandardNetworkConstructionBarMenuEntryViewModel
	{
		public OneWayConstructionBarMenuEntryViewModel(ConnectivityNetworkUiConfig network) : base(network, network.tiers.Last())
		{
		}

		public override bool isActive
		{
			get
			{
				// Active whenever network build mode runs one-way, whatever network or tier it
				// uses.
				if (BuildModeConnectivityNetwork.instance.enabled)
				{
					return BuildModeConnectivityNetwork.instance.oneWay;
				}
				return false;
			}
		}

		public override bool isLocked
		{
			get
			{
				TechTreeUnlock unlock = network.oneWay.unlock;
				// With no unlock set or no local player the entry counts as unlocked.
				if (unlock && Player.localPlayer != null)
				{
					return !Player.localPlayer.techTree.IsUnlocked(unlock);
				}
				return false;
			}
		}

		public override string name => network.oneWay.displayName;

		public override string description => network.oneWay.description;

		public override Sprite image => network.oneWay.image;

		public override Sprite lockedImage
		{
			get
			{
				// Without a separate locked image the normal one is used, and
				// desaturateLockedImage then turns on.
				if (!(network.oneWay.imageLocked != null))
				{
					return image;
				}
				return network.oneWay.imageLocked;
			}
		}

		public override bool desaturateLockedImage => network.oneWay.imageLocked == null;

		public override bool isOneWay => true;

		protected override void StartBuildMode()
		{
			BuildModeConnectivityNetwork.instance.PrepareAndStartMode(network.network, name, tier.tier, oneWay: true);
		}
	}
}
