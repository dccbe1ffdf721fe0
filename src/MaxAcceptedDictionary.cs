using System.Collections.Generic;
using System.IO;

namespace BelnoTor
{
	/// <summary>
	/// How many of each product a storage takes in, keyed by the product's instance id (0: any
	/// product); saved with the products' names, like StorageSavegameDictionary.
	/// </summary>
	public class MaxAcceptedDictionary : Dictionary<int, int>, ISavegameSerializable
	{
		public void Serialize(BinaryWriter writer)
		{
			writer.Write(Count);
			foreach (KeyValuePair<int, int> kvp in this)
			{
				StorageSavegameDictionary.WriteProduct(writer, kvp.Key);
				writer.Write(kvp.Value);
			}
		}

		public void Deserialize(BinaryReader reader)
		{
			Clear();
			for (int count = reader.ReadInt32(); count > 0; count--)
			{
				int? key = StorageSavegameDictionary.ReadProduct(reader);
				int value = reader.ReadInt32();
				if (key.HasValue)
				{
					this[key.Value] = value;
				}
			}
		}
	}
}
