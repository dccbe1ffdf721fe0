/*
 * Declares the data for a single event effect: its type, when it applies, a critical flag, a
 * modifier, a money amount, a range and one filter per kind of target. The filters share a base
 * class, and most of them inherit an amount. The building filter selects all buildings, listed
 * buildings or tagged buildings, minus an exception list.
 */
using System;

namespace BelnoTor {
[Serializable]
public class WorldEventEffectData {
	public WorldEventEffectType type;
	public WorldEventEffectApplyOption whenToApply;
	public bool isCritical;
	public int modifier;

	public int moneyAmount;
	public WorldEventEffectWhereFilter whereFilter;
	public WorldEventProductFilter productFilter;
	public WorldEventBuildingFilter buildingFilter;
	public WorldEventRecipeFilter recipeFilter;
	public WorldEventNetworkFilter networkFilter;
	public WorldEventVehicleFilter vehicleFilter;
	public int range;
}

[Serializable]
public class WorldEventEffectFilter {
}

[Serializable]
public class WorldEventEffectFilterWithAmount : WorldEventEffectFilter {
	public WorldEventEffectFilterAmount amount;
}

[Serializable]
public class WorldEventBuildingFilter : WorldEventEffectFilterWithAmount {
	/// <summary>
	/// Selects every building when set; the other arrays are then left to the code reading the
	/// filter.
	/// </summary>
	public bool fromAll;
	[GameDataObjectProperty(typeof(Building))]
	public Building[] fromBuildings;
	[GameDataObjectProperty(typeof(BuildingTag))]
	public BuildingTag[] fromTags;
	[GameDataObjectProperty(typeof(Building))]
	public Building[] exceptBuildings;
}

}
