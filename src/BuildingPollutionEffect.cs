using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Marks a building whose work is affected by pollution around it; actors keep a list of them.
	/// The pollution of its tile takes as much off its efficiency multiplier (see BuildingEfficiency).
	/// </summary>
	public class BuildingPollutionEffect : BuildingBehaviour
	{
		/// <summary>
		/// Multiplier at or below which the owner is told that pollution is critical.
		/// </summary>
		public float criticalMultiplier = 0.5f;

		public float multiplier => 1f - ManagerBehaviour<PollutionManager>.instance.GetPollution(building.tile);

		public bool critical => multiplier <= criticalMultiplier;
	}
}
