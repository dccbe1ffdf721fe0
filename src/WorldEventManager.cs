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
		/// <summary>Tells the local player that an event started: {0} its name, {1} its description (a dynamic event's followed by its objective's).</summary>
		public NotificationSpecification eventStartedNotification;

		/// <summary>Tells the local player that a dynamic event ended: {0} its name, {1} completed or failed.</summary>
		public NotificationSpecification dynamicEventEndedNotification;

		/// <summary>The bill category of money that events pay or take.</summary>
		public MoneyBillCategory moneyBillCategory;

		private StaticWorldEventsTrigger _staticEvents;
		private DynamicWorldEventsTrigger _dynamicEvents;

		/// <summary>The static events of the loaded game data, read on first use.</summary>
		public StaticWorldEventsTrigger staticEvents => _staticEvents ?? (_staticEvents = new StaticWorldEventsTrigger());

		/// <summary>The dynamic events of the loaded game data, read on first use.</summary>
		public DynamicWorldEventsTrigger dynamicEvents => _dynamicEvents ?? (_dynamicEvents = new DynamicWorldEventsTrigger());

		private void Start()
		{
			ManagerBehaviour<TimeManager>.instance.onMonthStart += OnMonthStart;
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<WorldEventActivatedEvent>(this, OnEventActivated);
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<DynamicEventEndedEvent>(this, OnDynamicEventEnded);
		}

		/// <summary>Each month may start one static and one dynamic event of the month's pools for the local player.</summary>
		private void OnMonthStart(GameDate date)
		{
			staticEvents.TriggerRandomEvent(date);
			if (!CampaignRestricts(c => c.dynamicEventsRestricted))
			{
				dynamicEvents.TriggerRandomEvent(date);
			}
		}

		private void OnEventActivated(WorldEventActivatedEvent e)
		{
			if (e.agent.actor == (IActor)Player.localPlayer)
			{
				DynamicWorldEvent dynamicEvent = e.activatedEvent as DynamicWorldEvent;
				string objective = dynamicEvent != null && dynamicEvent.dynamicData.objective ? " " + dynamicEvent.dynamicData.objective.Description(dynamicEvent) : "";
				ManagerBehaviour<NotificationManager>.instance.AddNotification(eventStartedNotification, e.agent as Component, e.activatedEvent.data.eventName, e.activatedEvent.data.description + objective).worldEvent = e.activatedEvent.data as StaticWorldEventData;
			}
		}

		private void OnDynamicEventEnded(DynamicEventEndedEvent e)
		{
			if (e.agent.actor == (IActor)Player.localPlayer)
			{
				ManagerBehaviour<NotificationManager>.instance.AddNotification(dynamicEventEndedNotification, e.agent as Component, e.dynamicWorldEvent.data.eventName, e.dynamicWorldEvent.completed ? "completed" : "failed");
			}
		}

		/// <summary>
		/// A new running event of the data: the difficulty and duration of the parameters, else the
		/// game's event difficulty and a duration rolled from its range.
		/// </summary>
		public StaticWorldEvent CreateStaticEvent(StaticWorldEventData data, WorldEventCreationParams parameters)
		{
			int difficulty = parameters.difficulty ?? ManagerBehaviour<GameParametersManager>.instance.difficulty.eventDifficulty;
			WorldEventDataDifficulty difficultyData = data.GetDifficulty(difficulty);
			// The duration range is inclusive of its maximum.
			int duration = parameters.duration ?? UnityEngine.Random.Range(difficultyData.durationMin, difficultyData.durationMax + 1);
			return new StaticWorldEvent(data, parameters.region, ManagerBehaviour<TimeManager>.instance.today, duration, parameters.permanent, difficulty, parameters.settings);
		}

		/// <summary>A new running dynamic event for the actor, in the given region or a random one with a settlement.</summary>
		public DynamicWorldEvent CreateDynamicEvent(DynamicWorldEventData data, IActor actor, Region region = null)
		{
			return new DynamicWorldEvent(data, region ?? PickSettlementRegion(), ManagerBehaviour<TimeManager>.instance.today, actor);
		}

		/// <summary>
		/// Whether a periodic event may start for the agent: it may start beside those active, the
		/// actor owns one of its catalyst buildings, if it lists any, and has researched its catalyst
		/// technologies (all of them, or one when not all are required), if it lists any.
		/// </summary>
		public bool IsEligible(WorldEventDataBase data, IWorldEventAgent agent)
		{
			if (data is StaticWorldEventData staticData ? !CanTrigger(staticData, agent) : agent.activeEvents.Any(e => e.data == data))
			{
				return false;
			}
			if (data.catalystBuildings != null && data.catalystBuildings.Count > 0 && !data.catalystBuildings.Any(b => agent.actor.buildings.Count(b) > 0))
			{
				return false;
			}
			if (data is DynamicWorldEventData dynamicData && dynamicData.catalystTechnologies != null && dynamicData.catalystTechnologies.Count > 0)
			{
				Func<TechTreeUnlock, bool> researched = agent.actor.techTree.IsUnlocked;
				return dynamicData.allCatalystTechnologiesRequired ? dynamicData.catalystTechnologies.All(researched) : dynamicData.catalystTechnologies.Any(researched);
			}
			return true;
		}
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
				StaticWorldEvent worldEvent = CreateStaticEvent(data, parameters);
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
			return staticEvents.TriggerEvent(eventName, agent);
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
			return dynamicEvents.TriggerEvent(eventName, agent);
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
