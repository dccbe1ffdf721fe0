/*
 * Content model for BuildingAnalysis whose load step copies nothing onto the component.
 */
namespace BelnoTor.ContentCreationModels {
    [ContentCreationComponentModel(componentType = typeof(BuildingAnalysis))]
    public class CCCBuildingAnalysisModel : ContentCreationComponentModel<BuildingAnalysis> {
        protected override void _LoadData(BuildingAnalysis component) {
        }
    }
}
