namespace BelnoTor
{
	/// <summary>
	/// A dynamic event objective aimed at one building, such as the settlement to deliver to.
	/// </summary>
	public interface ITargetedObjective
	{
		Building GetTargetBuilding(DynamicWorldEvent dynamicWorldEvent);
	}
}
