/*
 * Passes static event triggers straight to the WorldEventManager instance. For a random pick it
 * keeps the month's event data that the manager finds eligible for the agent and creates one
 * chosen uniformly, or returns null when none qualifies.
 */
using System.Linq;

namespace BelnoTor
{
	/// <summary>
	/// Starts the static world events of the game data through the WorldEventManager, by name or
	/// picked at random from a month's pool.
	/// </summary>
	public class StaticWorldEventsTrigger : WorldEventsTrigger<StaticWorldEventData, StaticWorldEvent>
	{
		public StaticWorldEventsTrigger()
		{
			InitializeEvents();
		}

		public override bool TriggerEvent(StaticWorldEventData data, IWorldEventAgent agent)
		{
			return ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent(data, agent);
		}

		public override bool TriggerEvent(StaticWorldEventData data, IWorldEventAgent agent, WorldEventCreationParams parameters)
		{
			return ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent(data, agent, parameters);
		}

		protected override StaticWorldEvent GetRandomEvent(GameDate gameDate, IWorldEventAgent agent)
		{
			WorldEventManager manager = ManagerBehaviour<WorldEventManager>.instance;
			StaticWorldEventData[] eligible = _eventDataByMonth[gameDate.Month].Where(d => manager.IsEligible(d, agent)).ToArray();
			if (eligible.Length == 0)
			{
				return null;
			}
			// The creation parameters come from a pool and go back right after CreateStaticEvent,
			// so they are borrowed only for that call.
			WorldEventCreationParams parameters = WorldEventCreationParams.GetFromPool();
			StaticWorldEvent worldEvent = manager.CreateStaticEvent(eligible[UnityEngine.Random.Range(0, eligible.Length)], parameters);
			WorldEventCreationParams.ReturnToPool(parameters);
			return worldEvent;
		}
	}
}
