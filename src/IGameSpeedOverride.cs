namespace BelnoTor
{
	/// <summary>
	/// Lets an object force the game speed level; returns true when speedLevel replaces the
	/// current one.
	/// </summary>
	public interface IGameSpeedOverride
	{
		bool OverrideSpeedLevel(int currentSpeedLevel, out int speedLevel);
	}
}
