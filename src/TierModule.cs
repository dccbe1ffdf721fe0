using System.Collections.Generic;
using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// Keeps the tier (e.g. dirt road, paved road) of each tile of the layer.
	/// </summary>
	public class TierModule : ConnectivityNetworkLayerModule
	{
		private byte[] _tiers;

		private List<ConnectivityNetworkTierConfig> _tierConfigs;

		/// <summary>
		/// The tier configs of the network from game data, indexed by tier.
		/// </summary>
		public ReadOnlyList<ConnectivityNetworkTierConfig> tiers
		{
			get
			{
				if (this._tierConfigs == null)
				{
					this._tierConfigs = GameData.instance.GetAssets<ConnectivityNetworkTierConfig>().FindAll((ConnectivityNetworkTierConfig c) => c.network != null && c.network.networkName == base.network.networkName);
					this._tierConfigs.Sort((ConnectivityNetworkTierConfig x, ConnectivityNetworkTierConfig y) => x.tier.CompareTo(y.tier));
				}
				return new ReadOnlyList<ConnectivityNetworkTierConfig>(this._tierConfigs);
			}
		}

		/// <summary>
		/// The tier's cost modifier; 1 for a tier without config.
		/// </summary>
		public float GetCostMultiplier(int tier)
		{
			ReadOnlyList<ConnectivityNetworkTierConfig> configs = this.tiers;
			return tier < configs.count ? configs[tier].costModifier : 1f;
		}

		public override void Initialize(bool isLoadedFromSavegame)
		{
			this._tiers = new byte[World.SizeIndex];
		}

		public byte GetTier(int tile)
		{
			return this._tiers[tile];
		}

		public void SetTier(int tile, byte tier)
		{
			this._tiers[tile] = tier;
		}

		/// <summary>
		/// Gives every tile of the path the tier and refreshes the tiles already placed.
		/// </summary>
		public void SetTierPath(List<int> path, byte tier, IActor owner = null)
		{
			foreach (int tile in path)
			{
				this._tiers[tile] = tier;
				if (base.layer.At(tile, true))
				{
					base.layer.UpdateTile(tile, false);
				}
			}
		}

		/// <summary>
		/// What raising the placed tiles of the path that have a lower tier to the tier costs: the
		/// new tile cost times the rise of the tier's cost multiplier.
		/// </summary>
		public double GetUpgradeCost(List<int> path, int tier)
		{
			double cost = 0;
			float multiplier = this.GetCostMultiplier(tier);
			foreach (int tile in path)
			{
				if (base.layer.At(tile, true) && this._tiers[tile] < tier)
				{
					cost += base.layer.GetPlacingNewTileCost() * System.Math.Max(0f, multiplier - this.GetCostMultiplier(this._tiers[tile]));
				}
			}
			return cost;
		}

		public override void OnPostRemove(int tile, byte prevConnectivity)
		{
			this._tiers[tile] = 0;
		}

		public override void Serialize(BinaryWriter writer)
		{
			Serializer.Serialize(writer, this._tiers);
		}

		public override void Deserialize(BinaryReader reader)
		{
			this._tiers = (byte[])Serializer.Deserialize(reader);
		}

		public override void Clear()
		{
			System.Array.Clear(this._tiers, 0, this._tiers.Length);
		}
	}
}
