using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Marks a building prefab that AI actors weigh when choosing sites; found through Building.placementEvaluator.
	/// Holds how the site itself (placementMetrics) and the paths to it (pathsMetrics, or the default
	/// metric on the network) are weighed.
	/// </summary>
	public class AiBuildingPlacementEvaluator : BuildingBehaviour
	{
		/// <summary>
		/// What the default paths metric measures of the paths a placement needs.
		/// </summary>
		public enum DefaultPathsMetricType
		{
			PathLength,
			PathCost
		}

		public float placementWeight;
		public List<AiBuildingPlacementEvaluationMetric> placementMetrics = new List<AiBuildingPlacementEvaluationMetric>();

		public float pathsWeight;
		public bool enableDefaultPathsMetric;
		public DefaultPathsMetricType defaultPathsMetricType;
		public ConnectivityNetwork network;

		/// <summary>
		/// Penalty for each network tile a placement has to build.
		/// </summary>
		public float placeNetworkTilePenalty;
		public List<AiBuildingPlacementEvaluationMetric> pathsMetrics = new List<AiBuildingPlacementEvaluationMetric>();
	}
}
