namespace BelnoTor
{
	/// <summary>
	/// Options for triggering one world event. Taken from a pool with GetFromPool; the
	/// WorldEventManager returns it once the event is triggered, so callers must not keep it.
	/// </summary>
	public class WorldEventCreationParams
	{
		private static readonly ObjectPool<WorldEventCreationParams> _pool = new ObjectPool<WorldEventCreationParams>(() => new WorldEventCreationParams(), p => p.Reset());

		/// <summary>
		/// Choices per effect (by effect index) that replace the random pick of its filters.
		/// </summary>
		public WorldEventEffectBuildSettings[] settings;

		public Region region;

		/// <summary>
		/// A permanent event never ends by time.
		/// </summary>
		public bool permanent;

		/// <summary>
		/// A forced event skips the checks against events already active.
		/// </summary>
		public bool forceEvent;

		/// <summary>
		/// Days; when unset, rolled from the difficulty's duration range.
		/// </summary>
		public int? duration;

		/// <summary>
		/// 0 easy, 1 normal, 2 hard; when unset, the game's event difficulty.
		/// </summary>
		public int? difficulty;

		public static WorldEventCreationParams GetFromPool()
		{
			return _pool.Get();
		}

		public static void ReturnToPool(WorldEventCreationParams parameters)
		{
			_pool.Return(parameters);
		}

		private void Reset()
		{
			settings = null;
			region = null;
			permanent = false;
			forceEvent = false;
			duration = null;
			difficulty = null;
		}
	}
}
