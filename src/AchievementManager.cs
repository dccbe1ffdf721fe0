namespace BelnoTor
{
	/// <summary>
	/// Whether the running game may earn achievements.
	/// </summary>
	public class AchievementManager : ManagerBehaviour<AchievementManager>
	{
		[SavegameSerialized]
		public bool achievementsEnabled;
	}
}
