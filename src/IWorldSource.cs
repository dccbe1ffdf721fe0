namespace BelnoTor
{
	/// <summary>
	/// Where the world of a starting game comes from: generated or loaded.
	/// </summary>
	public interface IWorldSource
	{
	}
}
