using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Settings for the delivery contracts settlements offer: duration in days, price change,
	/// penalty share, difficulty, how often the product cache is refreshed and the name template.
	/// </summary>
	public class ContractGenerator : ScriptableObject
	{
		public RangedInt durationRange = new RangedInt(90, 180);
		public RangedFloat priceChangeRange = new RangedFloat(1.5f, 3.0f);
		public float penaltyPercentage = 0.5f;
		public RangedFloat contractDifficulty = new RangedFloat(1, 1);
		public float productCacheUpdateTime = 10;
		public string[] ignoreCategoryFilter;
		public string[] ignoreProductFilter;
		public string nameTemplate;
	}
}
