using System;

namespace BelnoTor
{
	/// <summary>
	/// A running event of a DynamicWorldEventData: the actor has until its end to meet the
	/// objective, which a checker of the objective's kind follows. An objective without a checker
	/// asks nothing and counts as met once the time is up.
	/// </summary>
	[SavegameSpecialSerialized]
	public class DynamicWorldEvent : WorldEventBase
	{
		[SavegameSerialized]
		private WorldEventObjectiveChecker _objectiveChecker;

		[SavegameSerialized]
		private bool _completed;

		public DynamicWorldEventData dynamicData => (DynamicWorldEventData)_data;

		public WorldEventObjectiveChecker objectiveChecker => _objectiveChecker;

		public bool completed => _completed;

		public DynamicWorldEvent() { }

		public DynamicWorldEvent(DynamicWorldEventData data, Region region, GameDate startDate, IActor actor)
			: base(data, region, startDate, data.durationInDays, false)
		{
			_objectiveChecker = CreateChecker(data.objective);
			_objectiveChecker?.Begin(this, actor);
		}

		private static WorldEventObjectiveChecker CreateChecker(DynamicEventObjective objective)
		{
			switch (objective)
			{
				case BuildingEfficiencyDynamicEventObjective _:
					return new WorldEventObjectiveCheckerBuildingEfficiency();
				case ProductGenerationDynamicEventObjective _:
					return new WorldEventObjectiveCheckerProductGeneration();
				case SettlementDeliveryDynamicEventObjective _:
					return new WorldEventObjectiveCheckerSettlementDelivery();
				case ResearchDynamicEventObjective _:
					return new WorldEventObjectiveCheckerResearch();
				default:
					return null;
			}
		}

		/// <summary>
		/// Called at the end of each day; true when the event ends, with completed telling whether
		/// the objective was met.
		/// </summary>
		public bool CheckEnd(GameDate today)
		{
			bool expired = HasExpired(today);
			_completed = _objectiveChecker != null ? _objectiveChecker.IsCompleted(this) : expired;
			if (!_completed && !expired)
			{
				return false;
			}
			(_objectiveChecker as IDisposable)?.Dispose();
			return true;
		}
	}
}
