using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// How many of each product a storage takes in, keyed by the product's instance id.
	/// </summary>
	public class MaxAcceptedDictionary : Dictionary<int, int>
	{
	}
}
