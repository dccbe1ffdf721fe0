namespace BelnoTor
{
	/// <summary>
	/// Marks a building that other actors' discoverers can find.
	/// </summary>
	public interface IDiscoverable
	{
	}
}
