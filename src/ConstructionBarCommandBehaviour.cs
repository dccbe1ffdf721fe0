namespace BelnoTor
{
	/// <summary>
	/// What a construction bar command does; ConstructionBarBuiltInBehaviours registers the logic
	/// for each.
	/// </summary>
	public enum ConstructionBarCommandBehaviour
	{
		NONE,
		OPEN_ADMINISTRATIVE_BUILDINGS_MENU,
		OPEN_FACTORIES_MENU,
		OPEN_FARMS_MENU,
		OPEN_GATHERERS_MENU,
		OPEN_LOGISTICS_MENU,
		OPEN_NETWORKS_MENU,
		OPEN_PROTOTYPE_FACILITIES_MENU,
		OPEN_TERRAFORMING_MENU,
		START_DEMOLISH_MODE,
		START_EYEDROPPER_MODE,
		UNDO,
		OPEN_POLLUTION_MENU,
		OPEN_OVERPASSES_AND_TUNNELS_MENU,
		START_QUERY_TOOL,
		TOGGLE_BLUEPRINTS_MENU
	}
}
