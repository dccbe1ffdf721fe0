namespace BelnoTor
{
	/// <summary>
	/// Lets a building prefab limit what the build mode may do with it.
	/// </summary>
	public interface IBuildModeInfo
	{
		bool CanBeDuplicated();

		bool CanBeUndone();

		bool CanBeDemolished();
	}
}
