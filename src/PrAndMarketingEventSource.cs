/*
 * Holds at most one running event per settlement, with its targeted actor and a day countdown, all
 * saved with the game. StartEvent replaces any running event. Each day end counts down and clears
 * all three fields at zero.
 */
namespace BelnoTor
{
	/// <summary>
	/// The PR and marketing event running in a settlement: started for the actor who won it, it
	/// ends after the event's days.
	/// </summary>
	[SavegameEntityComponent]
	public class PrAndMarketingEventSource : SettlementBehaviour
	{
		[SavegameSerialized(isGameDataEntity = true)]
		private PrAndMarketingEvent _activeEvent;

		[SavegameSerialized]
		private IActor _targetedActor;

		[SavegameSerialized]
		private int _daysToEventConclusion;

		public PrAndMarketingEvent activeEvent => _activeEvent;

		public IActor targetedActor => _targetedActor;

		public int daysToEventConclusion => _daysToEventConclusion;

		public void StartEvent(PrAndMarketingEvent prAndMarketingEvent, IActor actor)
		{
			_activeEvent = prAndMarketingEvent;
			_targetedActor = actor;
			_daysToEventConclusion = prAndMarketingEvent.duration;
		}

		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);
			// Subscribing once the world is ready means an event loaded from a savegame keeps
			// counting down too.
			ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
		}

		private void OnDestroy()
		{
			// The TimeManager may already be gone when this object is destroyed.
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
			}
		}

		private void OnDayEnd(GameDate date)
		{
			if (_activeEvent == null)
			{
				return;
			}
			_daysToEventConclusion--;
			// For example, a duration of 3 clears the event at the third day end, and a duration
			// of 0 or less clears it at the first.
			if (_daysToEventConclusion <= 0)
			{
				_activeEvent = null;
				_targetedActor = null;
				_daysToEventConclusion = 0;
			}
		}
	}
}
