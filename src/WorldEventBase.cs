namespace BelnoTor
{
	/// <summary>
	/// One running world event: which data it comes from, where it applies and when it ends.
	/// </summary>
	[SavegameSpecialSerialized]
	public abstract class WorldEventBase
	{
		[SavegameSerialized(isGameDataEntity = true)]
		protected WorldEventDataBase _data;

		[SavegameSerialized]
		protected Region _region;

		[SavegameSerialized]
		protected GameDate _startDate;

		[SavegameSerialized]
		protected GameDate _endDate;

		[SavegameSerialized]
		protected bool _permanent;

		public WorldEventDataBase data => _data;

		public Region region => _region;

		public GameDate startDate => _startDate;

		protected WorldEventBase() { }

		protected WorldEventBase(WorldEventDataBase data, Region region, GameDate startDate, int durationDays, bool permanent)
		{
			_data = data;
			_region = region;
			_startDate = startDate;
			_endDate = startDate.AddDays(durationDays);
			_permanent = permanent;
		}

		/// <summary>
		/// A permanent event never expires; others expire with the end of their end date.
		/// </summary>
		public bool HasExpired(GameDate today)
		{
			return !_permanent && !(today < _endDate);
		}
	}
}
