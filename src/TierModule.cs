using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// Keeps the tier (e.g. dirt road, paved road) of each tile of the layer.
	/// </summary>
	public class TierModule : ConnectivityNetworkLayerModule
	{
		private byte[] _tiers;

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
