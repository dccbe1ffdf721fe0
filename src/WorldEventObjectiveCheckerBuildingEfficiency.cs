using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Picks which of the objective's building kinds the event is about, preferring one that the
	/// event's actor has in the event's region, and remembers the efficiency of those buildings at
	/// the start; met once one of them reaches the objective's target. Only the actor's buildings count.
	/// </summary>
	[SavegameSpecialSerialized]
	public class WorldEventObjectiveCheckerBuildingEfficiency : WorldEventObjectiveChecker
	{
		[SavegameSerialized(isGameDataEntity = true)]
		private Building _selectedPrefab;

		private readonly Dictionary<BuildingEfficiency, float> _originalEfficiencies = new Dictionary<BuildingEfficiency, float>();

		public override void Begin(DynamicWorldEvent dynamicEvent, IActor actor)
		{
			base.Begin(dynamicEvent, actor);
			BuildingEfficiencyDynamicEventObjective objective = (BuildingEfficiencyDynamicEventObjective)dynamicEvent.dynamicData.objective;
			List<Building> present = objective.possiblePrefabs.Where(p => GetBuildings(dynamicEvent.region, p).Any()).ToList();
			List<Building> candidates = present.Count > 0 ? present : objective.possiblePrefabs.ToList();
			_selectedPrefab = candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : null;
			foreach (BuildingEfficiency efficiency in GetEfficiencies(dynamicEvent.region))
			{
				_originalEfficiencies[efficiency] = efficiency.efficiency;
			}
		}

		public Building SelectedPrefab(DynamicWorldEvent dynamicEvent)
		{
			return _selectedPrefab;
		}

		public override bool IsCompleted(DynamicWorldEvent dynamicEvent)
		{
			BuildingEfficiencyDynamicEventObjective objective = (BuildingEfficiencyDynamicEventObjective)dynamicEvent.dynamicData.objective;
			foreach (BuildingEfficiency efficiency in GetEfficiencies(dynamicEvent.region))
			{
				// A building placed after the start is measured from its first efficiency.
				if (!_originalEfficiencies.TryGetValue(efficiency, out float original))
				{
					_originalEfficiencies[efficiency] = original = efficiency.efficiency;
				}
				if (objective.TargetFullfilled(efficiency, original))
				{
					return true;
				}
			}
			return false;
		}

		private IEnumerable<BuildingEfficiency> GetEfficiencies(Region region)
		{
			return GetBuildings(region, _selectedPrefab).Select(b => b.GetComponent<BuildingEfficiency>()).Where(e => e);
		}

		private IEnumerable<Building> GetBuildings(Region region, Building prefab)
		{
			return ManagerBehaviour<BuildingManager>.instance.buildingsList.Where(b => b && b.region == region && b.prefab == prefab && b.buildingOwner == actor);
		}
	}
}
