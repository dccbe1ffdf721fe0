using System;
using System.Collections.Generic;
using System.Linq;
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
				if (!parameters.forceEvent && (CampaignRestricts(c => c.staticEventsRestricted) || !CanTrigger(data, agent)))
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

		/// <summary>
		/// Looks the dynamic event up by name, ignoring case, and starts it for the agent's actor in
		/// a random region with a settlement. Returns false while the campaign holds dynamic events
		/// back, and logs an error and returns false when no event has that name.
		/// </summary>
		public bool TriggerDynamicEvent(string eventName, IWorldEventAgent agent)
		{
			if (CampaignRestricts(c => c.dynamicEventsRestricted))
			{
				return false;
			}
			foreach (DynamicWorldEventData data in GameData.instance.GetAssetsRO(typeof(DynamicWorldEventData)))
			{
				if (string.Equals(data.eventName, eventName, StringComparison.OrdinalIgnoreCase))
				{
					agent.ActivateEvent(new DynamicWorldEvent(data, PickSettlementRegion(), ManagerBehaviour<TimeManager>.instance.today, agent.actor));
					return true;
				}
			}
			Debug.LogError($"Can't trigger dynamic event '{eventName}' - no data found");
			return false;
		}

		/// <summary>
		/// Starts the positive event of an ended dynamic event when its objective was met, else the
		/// negative one, in the same region and with the duration scaled by the effect's duration
		/// modifier; then tells listeners the event ended.
		/// </summary>
		public void EndDynamicEvent(DynamicWorldEvent dynamicEvent, IWorldEventAgent agent)
		{
			DynamicWorldEventData data = dynamicEvent.dynamicData;
			DynamicWorldEventData.DynamicEffectType effectType = dynamicEvent.completed ? DynamicWorldEventData.DynamicEffectType.POSITIVE : DynamicWorldEventData.DynamicEffectType.NEGATIVE;
			StaticWorldEventData effectEvent = data.GetEvent(effectType);
			if (data.HasEffect(effectType) && effectEvent != null)
			{
				int difficulty = ManagerBehaviour<GameParametersManager>.instance.difficulty.eventDifficulty;
				WorldEventDataDifficulty difficultyData = effectEvent.GetDifficulty(difficulty);
				WorldEventCreationParams parameters = WorldEventCreationParams.GetFromPool();
				parameters.region = dynamicEvent.region;
				parameters.difficulty = difficulty;
				parameters.duration = Mathf.RoundToInt(UnityEngine.Random.Range(difficultyData.durationMin, difficultyData.durationMax + 1) * data.GetDurationModifier(effectType));
				parameters.forceEvent = true;
				TriggerStaticEvent(effectEvent, agent, parameters);
			}
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new DynamicEventEndedEvent(dynamicEvent, agent));
		}

		private static Region PickSettlementRegion()
		{
			List<Region> regions = ManagerBehaviour<RegionManager>.instance.regions.Where(r => r.settlement != null).ToList();
			return regions.Count > 0 ? regions[UnityEngine.Random.Range(0, regions.Count)] : null;
		}

		private static bool CampaignRestricts(Func<Campaign.CampaignController, bool> restriction)
		{
			Campaign.CampaignController campaign = ManagerBehaviour<Campaign.CampaignController>.instance;
			return campaign && restriction(campaign);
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
