/*
 * Generic base for triggering world events of one data type. InitializeEvents loads every TData
 * asset from GameData and files the periodic ones into per-month lists. It has to run before any
 * trigger call, since both the name lookup and the monthly lists read what it loads.
 * TriggerRandomEvent asks the subclass's GetRandomEvent for an event for the local player's agent
 * and activates it. The name-based TriggerEvent overloads look up the data by name and pass it to
 * the abstract overloads.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace BelnoTor
{
	public abstract class WorldEventsTrigger<TData, TEvent> where TData : WorldEventDataBase
                                                            where TEvent : WorldEventBase
	{
		[HeaderAttribute("Runtime Debug (loaded from GDB)")]
		[SerializeField]
		protected TData[] _eventData;
		public TData[] eventData { get { return _eventData; } }

		public bool TriggerRandomEvent(GameDate gameDate)
		{
			var agent = Player.localPlayer.worldEvents;
			Debug.Log($"Attempting to trigger new event for actor '{agent.actor.actorName}'.");
			var triggeredEvent = GetRandomEvent(gameDate, agent);
			// When no event qualifies, a message is logged, false is returned and nothing is
			// activated.
			if (triggeredEvent is null)
			{
				Debug.Log($"No eligible event for actor '{agent.actor.actorName}' found.");
				return false;
			}

			agent.ActivateEvent(triggeredEvent);
			return true;
		}

		public abstract bool TriggerEvent(TData data, IWorldEventAgent agent);
		public abstract bool TriggerEvent(TData data, IWorldEventAgent agent, WorldEventCreationParams parameters);

		public bool TriggerEvent(string eventName, IWorldEventAgent agent)
		{
			var eventData = GetEventDataByName(eventName);
			if (eventData == null)
			{
				Debug.LogError($"Can't trigger event '{eventName}' - no data found");
				return false;
			}

			return TriggerEvent(eventData, agent);
		}

		public bool TriggerEvent(string eventName, IWorldEventAgent agent, WorldEventCreationParams parameters)
		{
			var eventData = GetEventDataByName(eventName);
			if (eventData == null)
			{
				Debug.LogError($"Can't trigger event '{eventName}' - no data found");
				return false;
			}

			return TriggerEvent(eventData, agent, parameters);
		}

		private TData GetEventDataByName(string eventName)
		{
			// The name match ignores case. If several entries share a name, the first one in
			// _eventData wins.
			return _eventData.FirstOrDefault(e => string.Equals(e.eventName, eventName, StringComparison.OrdinalIgnoreCase));
		}

		public virtual void InitializeEvents()
		{
			_eventData = GameData.instance.GetAssetsRO(typeof(TData)).Cast<TData>().ToArray();

			//Assign relevant data for each month
			for (int month = 1; month <= GameDate.MONTHS_PER_YEAR; month++)
			{
				var eventDataLogged = new List<TData>();
				// Each month from 1 to MONTHS_PER_YEAR gets a list, even when that list stays
				// empty.
				_eventDataByMonth[month] = eventDataLogged;

				// Month m maps to bit m-1 of data.when. For example, when = 5 (bits 0 and 2) puts
				// the entry in the lists for months 1 and 3.
				var bitMonth = 1 << (month - 1);
				foreach (var data in _eventData)
				{
					// Events that aren't periodic are left out of the monthly lists.
					if (data.triggerMode == WorldEventTriggerMode.periodic)
						if ((bitMonth & data.when) != 0)
							eventDataLogged.Add(data);
				}
			}
		}

		/// <summary>
		/// Keys are 1-based month numbers. A repeated InitializeEvents replaces each month's list.
		/// </summary>
		protected readonly Dictionary<int, IList<TData>> _eventDataByMonth = new Dictionary<int, IList<TData>>();
		protected abstract TEvent GetRandomEvent(GameDate gameDate, IWorldEventAgent agent);
	}
}
