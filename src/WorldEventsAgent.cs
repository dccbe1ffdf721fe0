using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The world events of the actor it belongs to; ends each one at the end of its last day.
	/// </summary>
	[SavegameEntityComponent]
	public class WorldEventsAgent : MonoBehaviour, IWorldEventAgent, IActorComponent
	{
		[SavegameSerialized]
		private List<WorldEventBase> _activeEvents = new List<WorldEventBase>();

		public IActor actor { get; private set; }

		public IReadOnlyList<WorldEventBase> activeEvents => _activeEvents;

		public void ActivateEvent(WorldEventBase worldEvent)
		{
			_activeEvents.Add(worldEvent);
			(worldEvent as StaticWorldEvent)?.Begin(actor);
			Debug.Log($"World event '{worldEvent.data.eventName}' started for '{actor?.actorName}'.");
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new WorldEventActivatedEvent(worldEvent, this));
		}

		/// <summary>Ends the events that meet the condition; a static event takes its effects back.</summary>
		public void EndAllWithCondition(Predicate<WorldEventBase> condition)
		{
			List<WorldEventBase> ended = _activeEvents.FindAll(condition);
			_activeEvents.RemoveAll(condition);
			foreach (WorldEventBase worldEvent in ended)
			{
				(worldEvent as StaticWorldEvent)?.End(actor);
			}
		}

		public void OnActorAwake(IActor actor)
		{
			this.actor = actor;
		}

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
			// The actor's modifiers are not saved: a loaded game applies its running events' effects again.
			if (isLoadedFromSavegame)
			{
				foreach (WorldEventBase worldEvent in _activeEvents)
				{
					(worldEvent as StaticWorldEvent)?.Begin(actor, true);
				}
			}
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
			}
		}

		/// <summary>
		/// Dynamic events end when their objective is met or their time is up, and then start
		/// their outcome; other events end with their time.
		/// </summary>
		private void OnDayEnd(GameDate today)
		{
			List<DynamicWorldEvent> endedDynamicEvents = new List<DynamicWorldEvent>();
			foreach (WorldEventBase worldEvent in _activeEvents)
			{
				if (worldEvent is DynamicWorldEvent dynamicEvent && dynamicEvent.CheckEnd(today))
				{
					endedDynamicEvents.Add(dynamicEvent);
				}
			}
			EndAllWithCondition(e => e is DynamicWorldEvent dynamicEvent ? endedDynamicEvents.Contains(dynamicEvent) : e.HasExpired(today));
			foreach (DynamicWorldEvent dynamicEvent in endedDynamicEvents)
			{
				ManagerBehaviour<WorldEventManager>.instance.EndDynamicEvent(dynamicEvent, this);
			}
		}
	}
}
