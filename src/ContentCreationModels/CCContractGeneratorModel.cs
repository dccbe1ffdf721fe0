/*
 * Copies contract generation settings from JSON onto the ContractGenerator asset. Fields left out
 * of the JSON keep the defaults set here.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// The ContractGenerator as a single always existing asset.
	/// </summary>
	[ContentCreationModel(entityType = typeof(ContractGenerator))]
	public class CCContractGeneratorModel : CCSingleSOModel<ContractGenerator>
	{
		/// <summary>
		/// When the JSON gives no durationRange, the range defaults to 90 to 180.
		/// </summary>
		public RangedInt durationRange = new RangedInt(90, 180);

		public RangedFloat priceChangeRange = new RangedFloat(1.5f, 3.0f);

		public float penaltyPercentage = 0.5f;

		/// <summary>
		/// The default range runs from 1 to 1, so it has no spread.
		/// </summary>
		public RangedFloat contractDifficulty = new RangedFloat(1,1);

		public float productCacheUpdateTime = 10;

		/// <summary>
		/// The two filter arrays and nameTemplate have no default, so obj receives null for any of
		/// them the JSON omits.
		/// </summary>
		public string[] ignoreCategoryFilter;

		public string[] ignoreProductFilter;

		public string nameTemplate;

		public override void LoadData()
		{
			obj.durationRange = durationRange;
			obj.priceChangeRange = priceChangeRange;
			obj.penaltyPercentage = penaltyPercentage;
			obj.contractDifficulty = contractDifficulty;
			obj.productCacheUpdateTime = productCacheUpdateTime;
			obj.ignoreCategoryFilter = ignoreCategoryFilter;
			obj.ignoreProductFilter = ignoreProductFilter;
			obj.nameTemplate = nameTemplate;
		}
	}
}
