/*
 * Holds the pollution tuning values read from JSON. LoadData copies each of the sixteen fields
 * onto the same-named field of the inherited obj, a ComputePollutionStrategyParameters. No value
 * is checked or converted on the way.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	public class CCComputePollutionStrategyParametersModel : CCSingleSOModel<ComputePollutionStrategyParameters>
	{
		/// <summary>
		/// Fields without an initializer stay 0 when the JSON omits them, and that 0 is copied onto
		/// obj.
		/// </summary>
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
		/// <summary>
		/// This default of 10 holds when the JSON leaves cleanupRate out, so obj gets 10 rather
		/// than 0.
		/// </summary>
		public float cleanupRate = 10f;
		/// <summary>
		/// 5E-2f is 0.05, the value obj receives when the JSON has no globalCleanRemovalRate.
		/// </summary>
		public float globalCleanRemovalRate = 5E-2f;

		/// <summary>
		/// The assignments do not depend on each other, so their order does not matter; every
		/// target field is overwritten on each call.
		/// </summary>
		public override void LoadData()
		{
			obj.distanceAttenuation = distanceAttenuation;
			obj.globalPollutionRate = globalPollutionRate;
			obj.cleaningHeightFactor = cleaningHeightFactor;
			obj.cleanupRate = cleanupRate;
			obj.globalCleanRemovalRate = globalCleanRemovalRate;
			obj.trafficPollutionAmount = trafficPollutionAmount;
			obj.trafficPollutionCutoff = trafficPollutionCutoff;
			obj.urbanAreaTrafficPollutionModifier = urbanAreaTrafficPollutionModifier;
			obj.startingPollution = startingPollution;
			obj.pollutionHeightFactor = pollutionHeightFactor;
			obj.waterCleaningSpread = waterCleaningSpread;
			obj.groundCleaningSpread = groundCleaningSpread;
			obj.waterPollutionRate = waterPollutionRate;
			obj.groundPollutionRate = groundPollutionRate;
			obj.waterCleanupAmount = waterCleanupAmount;
			obj.groundCleanupAmount = groundCleanupAmount;
		}
	}
}
