using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Whether the running game may earn achievements. Starts tracking the achievements it holds
	/// and keeps their enabled state in step with its own.
	/// </summary>
	[SavegameManagerObject]
	public class AchievementManager : ManagerBehaviour<AchievementManager>, IWorldReadyListener
	{
		public List<Achievement> achievements = new List<Achievement>();

		[SavegameSerialized]
		private bool _achievementsEnabled;

		public bool achievementsEnabled
		{
			get => _achievementsEnabled;
			set
			{
				_achievementsEnabled = value;
				foreach (Achievement achievement in achievements)
				{
					achievement.achievementEnabled = value;
				}
			}
		}

		private void Start()
		{
			foreach (Achievement achievement in achievements)
			{
				achievement.Initialize();
			}
		}

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			achievementsEnabled = _achievementsEnabled;
		}
	}
}
