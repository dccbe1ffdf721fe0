namespace BelnoTor
{
	/// <summary>
	/// A running event of a StaticWorldEventData at one difficulty, with the scenario's choices for
	/// its effects.
	/// </summary>
	[SavegameSpecialSerialized]
	public class StaticWorldEvent : WorldEventBase
	{
		[SavegameSerialized]
		private int _difficulty;

		private WorldEventEffectBuildSettings[] _settings;

		public StaticWorldEventData staticData => (StaticWorldEventData)_data;

		public int difficulty => _difficulty;

		public WorldEventDataDifficulty difficultyData => staticData.GetDifficulty(_difficulty);

		public WorldEventEffectBuildSettings[] settings => _settings;

		public StaticWorldEvent() { }

		public StaticWorldEvent(StaticWorldEventData data, Region region, GameDate startDate, int durationDays, bool permanent, int difficulty, WorldEventEffectBuildSettings[] settings)
			: base(data, region, startDate, durationDays, permanent)
		{
			_difficulty = difficulty;
			_settings = settings;
		}
	}
}
