using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// As {@link ConnectivityNetwork} gameobjects can not be defined easily in jsons, we add a configuration entry that we can
	/// attach tier specific data to.
	/// </summary>
	[ContentCreationModel(entityType = typeof(ConnectivityNetworkTierConfig))]
	public class CCConnectivityNetworkTierConfigModel : CCSingleSOModel<ConnectivityNetworkTierConfig>
	{
		/// <summary>
		/// {@link GameDataAsset} name of the network this applies to.
		/// </summary>
		public string network;

		/// <summary>
		/// Copied as given with no range check.
		/// </summary>
		public int tier;
		public float costModifier;
		public float speedModifier;

		public List<ReplacementModel> visualizationReplacements;

		/// <summary>
		/// Resolves the target network by its GameDataAsset name, so that network has to be
		/// loadable when this config loads.
		/// </summary>
		public override void LoadData()
		{
			obj.network = ContentCreationUtil.ResolveGameDataAsset<ConnectivityNetwork>(network);
			obj.tier = tier;
			obj.costModifier = costModifier;
			obj.speedModifier = speedModifier;

			// A config without visualizationReplacements in its JSON leaves the list null, which
			// is treated as an empty list.
			obj.visualizationReplacements = (visualizationReplacements ?? new List<ReplacementModel>()).Select(e => e.Get()).ToList();
		}

		[System.Serializable]
		public class ReplacementModel
		{
			public string original;
			public string replacement;

			public ConnectivityNetworkTierConfig.Replacement Get()
			{
				return new ConnectivityNetworkTierConfig.Replacement()
				{
					original = ContentCreationUtil.ResolveGameDataAsset<GameObject>(original),
					replacement = ContentCreationUtil.ResolveGameDataAsset<GameObject>(replacement)
				};
			}
		}
	}
}
