/*
 * Plain serializable group of five tuning values with no logic of its own.
 */
using System;

namespace BelnoTor
{
	[Serializable]
	public class RegionGeneratorTileEvaluationParameters
	{
		public int samplingStep;
		public int evaluationRadius;

		public int clearAreaAroundCenterMinRadius;
		public float clearAreaAroundCenterTileWeight;
		public float distanceBetweenRegionCentersMaxScore;
	}
}
