/*
 * GameObject-based model for TechTreeEffectCollection whose LoadData sets nothing.
 */
namespace BelnoTor.ContentCreationModels {
    [ContentCreationModel(entityType = typeof(TechTreeEffectCollection))]
    public class CCTechTreeEffectCollectionModel : CCGameObjectEntityModel<TechTreeEffectCollection> {
        public override void LoadData() {
        }
    }
}
