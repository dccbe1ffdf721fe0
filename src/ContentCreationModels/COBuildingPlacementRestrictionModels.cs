/*
 * Content-creation models for building placement restrictions, plus one for the headquarters
 * visuals config. Every restriction model inherits from a generic base whose LoadData copies the
 * validation error text. Each subclass with fields of its own calls base.LoadData first and then
 * copies or resolves those fields. Subclasses with an empty body only pass on the validation
 * error. The headquarters model extends CCSingleSOModel directly and turns its nested price
 * modifier models into runtime values.
 */
using System.Linq;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// The constraint lets obj be typed as the concrete restriction while still reaching the shared
	/// validationError field.
	/// </summary>
	public class CCBuildingPlacementRestrictionModelBase<T> : CCSingleSOModel<T> where T : BuildingPlacementRestriction
	{
		public string validationError;

		public override void LoadData()
		{
			// Every restriction subclass with fields calls this first.
			obj.validationError = validationError;
		}
	}

	[ContentCreationModel(entityType = typeof(ConnectedToNetworkRestriction))]
	public class CCConnectedToNetworkRestrictionModel : CCBuildingPlacementRestrictionModelBase<ConnectedToNetworkRestriction>
	{
		public string networkName;

		public override void LoadData()
		{
			// Calling the base first keeps validationError set alongside the network name.
			base.LoadData();

			obj.networkName = networkName;
		}
	}

	[ContentCreationModel(entityType = typeof(CanAffordRestriction))]
	public class CCCanAffordRestrictionModel : CCBuildingPlacementRestrictionModelBase<CanAffordRestriction>
	{
	}

	[ContentCreationModel(entityType = typeof(CanBuildAtRestriction))]
	public class CCCanBuildAtRestrictionModel : CCBuildingPlacementRestrictionModelBase<CanBuildAtRestriction>
	{
	}

	[ContentCreationModel(entityType = typeof(CanBuildAtExRestriction))]
	public class CCCanBuildAtExRestrictionModel : CCBuildingPlacementRestrictionModelBase<CanBuildAtExRestriction>
	{
		public int minimumWaterDepth;
		/// <summary>
		/// These defaults apply when the data leaves the fields out: both validations are on and
		/// water is found by the "Water" tag.
		/// </summary>
		public bool validateConnectionTiles = true;
		public bool validateAffectedTilesWithNoTag = true;
		public string waterTag = "Water";

		public override void LoadData()
		{
			base.LoadData();

			obj.minimumWaterDepth = minimumWaterDepth;
			obj.validateConnectionTiles = validateConnectionTiles;
			obj.validateAffectedTilesWithNoTag = validateAffectedTilesWithNoTag;
			obj.waterTag = waterTag;
		}
	}

	[ContentCreationModel(entityType = typeof(HeadquartersVisualsConfig))]
	public class CCHeadquartersVisualsConfigModel : CCSingleSOModel<HeadquartersVisualsConfig>
	{
		public int visualizationIndex;
		public int tier;
		public string techTreeCategory;
		public double cost;
		public int requiredUnlocks;
		/// <summary>
		/// Serialized price modifier models, each turned into a
		/// HeadquartersVisualsConfig.PriceModifier in LoadData.
		/// </summary>
		public CCHeadquartersVisualsConfigModel.PriceModifierModel[] priceModifiers;

		[System.Serializable]
		public class PriceModifierModel
		{
			public string groupName;
			public string[] categories;
			public float modifier;

			/// <summary>
			/// Builds a runtime price modifier. groupName and modifier are copied as given, and
			/// each category name is resolved to a BuildingCategory.
			/// </summary>
			public HeadquartersVisualsConfig.PriceModifier Get()
			{
				return new HeadquartersVisualsConfig.PriceModifier()
				{
					groupName = groupName,
					categories = categories.Select(ContentCreationUtil.ResolveGameDataAsset<BuildingCategory>).ToList(),
					modifier = modifier
				};
			}
		}

		public override void LoadData()
		{
			obj.visualizationIndex = visualizationIndex;
			obj.tier = tier;
			// The name is resolved to a TechTreeCategory game data asset. The other values are
			// copied unchanged.
			obj.techTreeCategory = ContentCreationUtil.ResolveGameDataAsset<TechTreeCategory>(techTreeCategory);
			obj.cost = cost;
			obj.requiredUnlocks = requiredUnlocks;
			// priceModifiers must be present: Select throws on a null array.
			obj.priceModifiers = priceModifiers.Select(m => m.Get()).ToArray();
		}
	}

	[ContentCreationModel(entityType = typeof(TutorialPlacementRestriction))]
	public class CCTutorialPlacementRestrictionModel : CCBuildingPlacementRestrictionModelBase<TutorialPlacementRestriction>
	{
	}

	[ContentCreationModel(entityType = typeof(OwnsPermitRestriction))]
	public class CCOwnsPermitRestrictionModel : CCBuildingPlacementRestrictionModelBase<OwnsPermitRestriction>
	{
		public bool validateConnectionTiles = true;
		public bool validateAffectedTilesWithNoTag = true;
		/// <summary>
		/// Unlike the other name lists in these models, these tag names are passed on as raw
		/// strings without being resolved, and may be null.
		/// </summary>
		public string[] validateAffectedTilesWithTags;

		public override void LoadData()
		{
			base.LoadData();

			obj.validateConnectionTiles = validateConnectionTiles;
			obj.validateAffectedTilesWithTags = validateAffectedTilesWithTags;
			obj.validateAffectedTilesWithNoTag = validateAffectedTilesWithNoTag;
		}
	}

	[ContentCreationModel(entityType = typeof(InOwnerWaterBodyRestriction))]
	public class CCInOwnerWaterBodyRestrictionModel : CCBuildingPlacementRestrictionModelBase<InOwnerWaterBodyRestriction>
	{
	}

	[ContentCreationModel(entityType = typeof(IsOnResourceRestriction))]
	public class CCIsOnResourceRestrictionRestrictionModel : CCBuildingPlacementRestrictionModelBase<IsOnResourceRestriction>
	{
		public string resource;

		public override void LoadData()
		{
			base.LoadData();

			// The resource name is resolved to a ResourceNode game data asset.
			obj.resource = ContentCreationUtil.ResolveGameDataAsset<ResourceNode>(resource);
		}
	}

	[ContentCreationModel(entityType = typeof(AdjacentToNetworkRestriction))]
	public class CCAdjacentToNetworkRestrictionModel : CCBuildingPlacementRestrictionModelBase<AdjacentToNetworkRestriction>
	{
		public string networkName;

		public override void LoadData()
		{
			base.LoadData();

			obj.networkName = networkName;
		}
	}

	[ContentCreationModel(entityType = typeof(HarvesterCloseToResource))]
	public class CCHarvesterCloseToResourceRestrictionModel : CCBuildingPlacementRestrictionModelBase<HarvesterCloseToResource>
	{
		public string resource;

		public override void LoadData()
		{
			base.LoadData();

			// Resolved the same way as in the IsOnResourceRestriction model: a name becomes a
			// ResourceNode asset.
			obj.resource = ContentCreationUtil.ResolveGameDataAsset<ResourceNode>(resource);
		}
	}

	[ContentCreationModel(entityType = typeof(HarvestedResourceWithinRange))]
	public class CCHarvestedResourceWithinRangeModel : CCBuildingPlacementRestrictionModelBase<HarvestedResourceWithinRange>
	{
	}

	[ContentCreationModel(entityType = typeof(SettlementDistanceRestriction))]
	public class CCSettlementDistanceRestrictionModel : CCBuildingPlacementRestrictionModelBase<SettlementDistanceRestriction>
	{
		public int minDistance;
		public int maxDistance;
		public string distanceFormula;


		public override void LoadData()
		{
			base.LoadData();

			obj.minDistance = minDistance;
			obj.maxDistance = maxDistance;
			// The formula name is resolved to a Formula asset. The two distance bounds are copied
			// unchanged.
			obj.distanceFormula = ContentCreationUtil.ResolveGameDataAsset<Formula>(distanceFormula);
		}
	}

	[ContentCreationModel(entityType = typeof(ValidResidentialLocation))]
	public class CCValidResidentialLocationModel : CCBuildingPlacementRestrictionModelBase<ValidResidentialLocation>
	{
	}

	[ContentCreationModel(entityType = typeof(WaterWithinRange))]
	public class CCWaterWithinRangeModel : CCBuildingPlacementRestrictionModelBase<WaterWithinRange>
	{
		public int range;

		public override void LoadData()
		{
			base.LoadData();

			// The range is copied as an integer, unchanged.
			obj.range = range;
		}
	}

	[ContentCreationModel(entityType = typeof(WithinOwnerRange))]
	public class CCWithinOwnerRangeModel : CCBuildingPlacementRestrictionModelBase<WithinOwnerRange>
	{
	}

	[ContentCreationModel(entityType = typeof(WithinResidentialBlock))]
	public class CCWithinResidentialBlockModel : CCBuildingPlacementRestrictionModelBase<WithinResidentialBlock>
	{
	}
}
