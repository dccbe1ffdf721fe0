using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Starts world events for actors: rolls the difficulty and duration from the event data and
	/// hands the running event to the actor's world event agent.
	/// </summary>
	public class WorldEventManager : ManagerBehaviour<WorldEventManager>
	{
		/// <summary>
		/// Returns false when the event may not start: it is already active and does not allow
		/// multiples, or an opposite event is active. Forced events skip both checks. The
		/// parameters go back to their pool afterwards.
		/// </summary>
		public bool TriggerStaticEvent(StaticWorldEventData data, IWorldEventAgent agent, WorldEventCreationParams parameters = null, Action<WorldEventBase> onTriggered = null)
		{
			if (parameters == null)
			{
				parameters = WorldEventCreationParams.GetFromPool();
			}
			try
			{
				if (!parameters.forceEvent && !CanTrigger(data, agent))
				{
					return false;
				}
				int difficulty = parameters.difficulty ?? ManagerBehaviour<GameParametersManager>.instance.difficulty.eventDifficulty;
				WorldEventDataDifficulty difficultyData = data.GetDifficulty(difficulty);
				// The duration range is inclusive of its maximum.
				int duration = parameters.duration ?? UnityEngine.Random.Range(difficultyData.durationMin, difficultyData.durationMax + 1);
				StaticWorldEvent worldEvent = new StaticWorldEvent(data, parameters.region, ManagerBehaviour<TimeManager>.instance.today, duration, parameters.permanent, difficulty, parameters.settings);
				agent.ActivateEvent(worldEvent);
				onTriggered?.Invoke(worldEvent);
				return true;
			}
			finally
			{
				WorldEventCreationParams.ReturnToPool(parameters);
			}
		}

		/// <summary>
		/// Looks the event up by name, ignoring case; logs an error and returns false when no
		/// event has that name.
		/// </summary>
		public bool TriggerStaticEvent(string eventName, IWorldEventAgent agent)
		{
			foreach (StaticWorldEventData data in GameData.instance.GetAssetsRO(typeof(StaticWorldEventData)))
			{
				if (string.Equals(data.eventName, eventName, StringComparison.OrdinalIgnoreCase))
				{
					return TriggerStaticEvent(data, agent);
				}
			}
			Debug.LogError($"Can't trigger event '{eventName}' - no data found");
			return false;
		}

		private static bool CanTrigger(StaticWorldEventData data, IWorldEventAgent agent)
		{
			foreach (WorldEventBase active in agent.activeEvents)
			{
				if (!data.allowMultiple && active.data == data)
				{
					return false;
				}
				if (data.opposite != null && active.data is StaticWorldEventData activeData && data.opposite.Contains(activeData))
				{
					return false;
				}
			}
			return true;
		}
	}
}
