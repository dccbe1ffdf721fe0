using System.Collections.Generic;
using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// Stock per product, keyed by the product's instance id. The savegame names each product, as
	/// instance ids differ between loads of the game data; an entry whose product is gone is left out.
	/// </summary>
	public class StorageSavegameDictionary : Dictionary<int, StorageData>, ISavegameSerializable
	{
		public void Serialize(BinaryWriter writer)
		{
			writer.Write(Count);
			foreach (KeyValuePair<int, StorageData> kvp in this)
			{
				WriteProduct(writer, kvp.Key);
				writer.Write(kvp.Value.storage);
				writer.Write(kvp.Value.puts);
				writer.Write(kvp.Value.pulls);
			}
		}

		public void Deserialize(BinaryReader reader)
		{
			Clear();
			for (int count = reader.ReadInt32(); count > 0; count--)
			{
				int? key = ReadProduct(reader);
				var data = new StorageData { storage = reader.ReadInt32(), puts = reader.ReadInt32(), pulls = reader.ReadInt32() };
				if (key.HasValue)
				{
					this[key.Value] = data;
				}
			}
		}

		/// <summary>
		/// Writes a product instance id as the product's name; 0 (no product) as an empty name.
		/// </summary>
		public static void WriteProduct(BinaryWriter writer, int instanceId)
		{
			writer.Write(instanceId == 0 ? "" : GameData.instance.GetAsset<ProductDefinition>(instanceId)?.name ?? "");
		}

		/// <summary>
		/// The instance id of the product named, 0 for an empty name, null when no product has the name.
		/// </summary>
		public static int? ReadProduct(BinaryReader reader)
		{
			string name = reader.ReadString();
			return name == "" ? 0 : GameData.instance.GetAsset<ProductDefinition>(name)?.instanceId;
		}
	}
}
