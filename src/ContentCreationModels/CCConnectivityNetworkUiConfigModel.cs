/*
 * Maps a network's UI settings from JSON onto a ConnectivityNetworkUiConfig: its name, its UI
 * order and three tier lists. Each list entry is turned into the runtime TierConfig through Get,
 * which resolves the tile image by asset name.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// We wouldn't want to rely on the network name when searching for ui config, hence we add a configurator.
	/// </summary>
	[ContentCreationModel(entityType = typeof(ConnectivityNetworkUiConfig))]
	public class CCConnectivityNetworkUiConfigModel : CCSingleSOModel<ConnectivityNetworkUiConfig>
	{
		public TierConfig[] tiers;
		public TierConfig[] bridgeTiers;
		public TierConfig[] tunnelTiers;
		public int uiOrder;
		public string networkName;

		public override void LoadData()
		{
			obj.networkName = networkName;
			obj.uiOrder = uiOrder;
			// If an array is missing from the JSON, obj's matching tier list is left untouched
			// rather than replaced with an empty one.
			if (tiers != null)
			{
				// The resulting array keeps the order of the JSON entries.
				obj.tiers = tiers.Select(t => t.Get()).ToArray();
			}

			if (bridgeTiers != null)
			{
				obj.bridgeTiers = bridgeTiers.Select(t => t.Get()).ToArray();
			}
			if (tunnelTiers != null)
			{
				obj.tunnelTiers = tunnelTiers.Select(t => t.Get()).ToArray();
			}
		}

		[System.Serializable]
		public class TierConfig
		{
			public int tier;

			public string uiTileImage;

			public double cost;

			public string displayName;

			/// <summary>
			/// cost, displayName and tier are copied as they are; only uiTileImage goes through an
			/// asset lookup, as a Sprite.
			/// </summary>
			public ConnectivityNetworkUiConfig.TierConfig Get()
			{
				return new ConnectivityNetworkUiConfig.TierConfig()
				{
					cost = cost,
					displayName = displayName,
					tier = tier,
					uiTileImage = ContentCreationUtil.ResolveAsset<Sprite>(uiTileImage)
				};
			}
		}
	}
}
