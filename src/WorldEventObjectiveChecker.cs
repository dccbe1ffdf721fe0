namespace BelnoTor
{
	/// <summary>
	/// Follows the progress of one dynamic event's objective for the actor the event runs for.
	/// </summary>
	[SavegameSpecialSerialized]
	public abstract class WorldEventObjectiveChecker
	{
		[SavegameSerialized]
		private IActor _actor;

		protected IActor actor => _actor;

		/// <summary>
		/// Called once when the event starts.
		/// </summary>
		public virtual void Begin(DynamicWorldEvent dynamicEvent, IActor actor)
		{
			_actor = actor;
		}

		public abstract bool IsCompleted(DynamicWorldEvent dynamicEvent);
	}
}
