using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The actor's research as it bears on networks: which network tiers and whether tunnels and
	/// bridges are unlocked (an unlock left empty counts as unlocked), and the actor's cost
	/// modifiers for building them.
	/// </summary>
	public class TechTreeLogistics : ActorComponent, ITechTreeLogistics
	{
		[Serializable]
		public class NetworkTierUnlock
		{
			[GameDataObjectProperty(typeof(ConnectivityNetwork))]
			public ConnectivityNetwork network;

			public int tier;

			[GameDataObjectProperty(typeof(TechTreeUnlock))]
			public TechTreeUnlock unlock;
		}

		[GameDataObjectProperty(typeof(TechTreeUnlock))]
		public TechTreeUnlock tunnelsAndBridgesUnlock;

		public List<NetworkTierUnlock> networkTierUnlocks = new List<NetworkTierUnlock>();

		public bool tunnelsAndBridgesUnlocked => IsUnlocked(tunnelsAndBridgesUnlock);

		public bool IsNetworkTierUnlocked(ConnectivityNetwork network, int tier)
		{
			foreach (NetworkTierUnlock entry in networkTierUnlocks)
			{
				if (entry.tier == tier && entry.network != null && entry.network.networkName == network.networkName)
				{
					return IsUnlocked(entry.unlock);
				}
			}
			return true;
		}

		public double GetNetworkCostMultiplier(ConnectivityNetwork network, int tier)
		{
			return actor.modifiers.GetNetworkCostModifier(network);
		}

		public double GetWormholeCostMultiplier()
		{
			return actor.modifiers.GetWormholeCostModifier();
		}

		private bool IsUnlocked(TechTreeUnlock unlock)
		{
			return unlock == null || actor.techTree.IsUnlocked(unlock);
		}
	}
}
