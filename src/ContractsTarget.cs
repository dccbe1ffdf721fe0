namespace BelnoTor
{
	/// <summary>
	/// Marks the building that receives the deliveries of a settlement's contracts.
	/// </summary>
	public class ContractsTarget : BuildingBehaviour
	{
	}
}
