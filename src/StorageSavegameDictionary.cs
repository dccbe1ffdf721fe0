using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Stock per product, keyed by the product's instance id.
	/// </summary>
	public class StorageSavegameDictionary : Dictionary<int, StorageData>
	{
	}
}
