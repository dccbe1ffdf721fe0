/*
 * Loads building effects checker settings. forceEffectsValue is always set to true, and the JSON
 * field updateInterval feeds averageUpdateInterval; the defaults are offsetting on and an interval
 * of 1.0.
 */
namespace BelnoTor.ContentCreationModels {
    [ContentCreationComponentModel(componentType = typeof(BuildingEffectsChecker))]
    public class CCCBuildingAnimationCheckerModel : ContentCreationComponentModel<BuildingEffectsChecker> {
        public bool offsetAnimations = true;
        public float updateInterval = 1.0f;

        protected override void _LoadData(BuildingEffectsChecker component) {
            component.forceEffectsValue = true;
            component.offsetAnimations = offsetAnimations;
            component.averageUpdateInterval = updateInterval;
        }
    }
}
