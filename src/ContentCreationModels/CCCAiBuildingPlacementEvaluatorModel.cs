/*
 * Copies editor-facing settings onto an AiBuildingPlacementEvaluator component during loading. The
 * weights, the default-paths switch and its type, and the tile penalty are assigned unchanged,
 * while each name field is looked up as game data and replaced by the asset it names.
 */
using System.Linq;

namespace BelnoTor.ContentCreationModels {
    public class CCCAiBuildingPlacementEvaluatorModel : ContentCreationComponentModel<AiBuildingPlacementEvaluator> {
        public float placementWeight = 0.0f;
        public string[] placementMetrics;

        public float pathsWeight = 0.0f;
        public bool enableDefaultPathsMetric;
        public AiBuildingPlacementEvaluator.DefaultPathsMetricType defaultPathsMetricType;
        public string network;
        public float placeNetworkTilePenalty = 0.0f;
        public string[] pathsMetrics;

        protected override void _LoadData(AiBuildingPlacementEvaluator component) {
            component.placementWeight = placementWeight;
            // ToList gives the component a List built from whatever ResolveGameDataAssets returns
            // for these names. The paths metrics below are built the same way.
            component.placementMetrics = ContentCreationUtil.ResolveGameDataAssets<AiBuildingPlacementEvaluationMetric>(placementMetrics).ToList();
            component.pathsWeight = pathsWeight;
            component.enableDefaultPathsMetric = enableDefaultPathsMetric;
            component.defaultPathsMetricType = defaultPathsMetricType;
            component.network = ContentCreationUtil.ResolveGameDataAsset<ConnectivityNetwork>(network);
            component.placeNetworkTilePenalty = placeNetworkTilePenalty;
            component.pathsMetrics = ContentCreationUtil.ResolveGameDataAssets<AiBuildingPlacementEvaluationMetric>(pathsMetrics).ToList();
        }
    }
}
