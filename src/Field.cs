namespace BelnoTor
{
	/// <summary>
	/// Marks a farm's field module.
	/// </summary>
	public class Field : BuildingBehaviour
	{
	}
}
