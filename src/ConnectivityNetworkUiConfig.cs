using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// How the construction bar offers a network: its tiers, bridges, tunnels and one-way variant,
	/// found by the network's name.
	/// </summary>
	public class ConnectivityNetworkUiConfig : ScriptableObject
	{
		[Serializable]
		public class TierConfig
		{
			public int tier;

			public Sprite uiTileImage;

			public double cost;

			public string displayName;
		}

		[Serializable]
		public class OneWayConfig
		{
			public bool enabled;

			[GameDataObjectProperty(typeof(TechTreeUnlock))]
			public TechTreeUnlock unlock;

			public string displayName;

			public string description;

			public Sprite image;

			public Sprite imageLocked;
		}

		public string networkName;

		public int uiOrder;

		public TierConfig[] tiers = new TierConfig[0];

		public TierConfig[] bridgeTiers = new TierConfig[0];

		public TierConfig[] tunnelTiers = new TierConfig[0];

		public OneWayConfig oneWay = new OneWayConfig();

		public OneWayConfig oneWayBridges = new OneWayConfig();

		public OneWayConfig oneWayTunnels = new OneWayConfig();

		/// <summary>
		/// The network of the running game with networkName.
		/// </summary>
		public ConnectivityNetwork network => ManagerBehaviour<ConnectivityNetworkManager>.instance.GetNetwork(networkName);
	}
}
