using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tuning of the pollution computation: how pollution spreads and fades over ground and
	/// water, what traffic adds and how cleaning works.
	/// </summary>
	public class ComputePollutionStrategyParameters : ScriptableObject
	{
		public float distanceAttenuation;
		public float groundCleanupAmount;
		public float waterCleanupAmount;
		public float groundPollutionRate;
		public float waterPollutionRate;
		public float groundCleaningSpread;
		public float waterCleaningSpread;
		public float pollutionHeightFactor;
		public float cleaningHeightFactor;
		public float trafficPollutionAmount;
		public float trafficPollutionCutoff;
		public float urbanAreaTrafficPollutionModifier;
		public float startingPollution;
		public float globalPollutionRate;
		public float cleanupRate = 10f;
		public float globalCleanRemovalRate = 5E-2f;
	}
}
