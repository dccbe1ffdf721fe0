namespace BelnoTor
{
	/// <summary>
	/// What a world event effect changes; each kind reads the matching filter of its effect data
	/// and applies the modifier (a percentage) or the money amount.
	/// </summary>
	public enum WorldEventEffectType
	{
		ProductPrice,
		ProductDemand,
		BuildingEfficiency,
		BuildingUpkeep,
		BuildingCost,
		RecipeDuration,
		NetworkCost,
		VehicleSpeed,
		Money
	}
}
