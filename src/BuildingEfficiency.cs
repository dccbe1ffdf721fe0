using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// How well a building works: its base efficiency times a multiplier that grows by
	/// bonusPerUnlock for each of its efficiency unlocks its owner has researched, and falls by the
	/// pollution on a building affected by it (BuildingPollutionEffect).
	/// </summary>
	public class BuildingEfficiency : BuildingBehaviour, IQueryInfoProvider
	{
		public float baseEfficiency = 1f;

		[GameDataObjectProperty(typeof(TechTreeUnlock))]
		public List<TechTreeUnlock> unlocks = new List<TechTreeUnlock>();

		public float bonusPerUnlock = 0.1f;

		private LazyComponentRef<BuildingPollutionEffect> _pollutionEffect;

		public float efficiencyMultiplier
		{
			get
			{
				BuildingPollutionEffect pollutionEffect = _pollutionEffect.Get(building);
				float pollution = pollutionEffect ? pollutionEffect.multiplier : 1f;
				IActor owner = building.buildingOwner;
				if (owner == null || owner.techTree == null)
				{
					return pollution;
				}
				int unlocked = 0;
				foreach (TechTreeUnlock unlock in unlocks)
				{
					if (owner.techTree.IsUnlocked(unlock))
					{
						unlocked++;
					}
				}
				return (1f + bonusPerUnlock * unlocked) * pollution;
			}
		}

		/// <summary>Times the owner's efficiency modifier of the building (world events).</summary>
		public float efficiency => Mathf.Max(0f, baseEfficiency * efficiencyMultiplier * (building.buildingOwner?.modifiers.GetBuildingEfficiencyModifier(building, building.region) ?? 1f));

		public void CollectParameters(List<IQueryParameter> parameters)
		{
			parameters.Add(new QueryParameter { name = "Efficiency", valueGetter = context => Mathf.FloorToInt(efficiency * 100f) + "%" });
		}
	}
}
