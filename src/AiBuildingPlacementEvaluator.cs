namespace BelnoTor
{
	/// <summary>
	/// Marks a building prefab that AI actors weigh when choosing sites; found through Building.placementEvaluator.
	/// </summary>
	public class AiBuildingPlacementEvaluator : BuildingBehaviour
	{
	}
}
