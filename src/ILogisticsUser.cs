namespace BelnoTor
{
	/// <summary>
	/// Marks a building component that takes part in deliveries.
	/// </summary>
	public interface ILogisticsUser
	{
	}
}
