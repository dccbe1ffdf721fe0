using System.Linq;

namespace BelnoTor
{
	/// <summary>
	/// Starts the dynamic world events of the game data for an actor, by name or picked at random
	/// from a month's pool, in a region with a settlement.
	/// </summary>
	public class DynamicWorldEventsTrigger : WorldEventsTrigger<DynamicWorldEventData, DynamicWorldEvent>
	{
		public DynamicWorldEventsTrigger()
		{
			InitializeEvents();
		}

		public override bool TriggerEvent(DynamicWorldEventData data, IWorldEventAgent agent)
		{
			agent.ActivateEvent(ManagerBehaviour<WorldEventManager>.instance.CreateDynamicEvent(data, agent.actor));
			return true;
		}

		/// <summary>Only the parameters' region is used; they go back to their pool afterwards.</summary>
		public override bool TriggerEvent(DynamicWorldEventData data, IWorldEventAgent agent, WorldEventCreationParams parameters)
		{
			agent.ActivateEvent(ManagerBehaviour<WorldEventManager>.instance.CreateDynamicEvent(data, agent.actor, parameters.region));
			WorldEventCreationParams.ReturnToPool(parameters);
			return true;
		}

		protected override DynamicWorldEvent GetRandomEvent(GameDate gameDate, IWorldEventAgent agent)
		{
			WorldEventManager manager = ManagerBehaviour<WorldEventManager>.instance;
			DynamicWorldEventData[] eligible = _eventDataByMonth[gameDate.Month].Where(d => manager.IsEligible(d, agent)).ToArray();
			return eligible.Length == 0 ? null : manager.CreateDynamicEvent(eligible[UnityEngine.Random.Range(0, eligible.Length)], agent.actor);
		}
	}
}
