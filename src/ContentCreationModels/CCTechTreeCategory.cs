/*
 * Loads a tech tree category. base.LoadData fills the shared category fields first, then the SVG
 * named by svgIcon is wrapped in a ThemedSVGAsset and uiOrder is copied.
 */
using SVGImporter;
using UnityEngine;

namespace BelnoTor.ContentCreationModels {
    [ContentCreationModel(entityType = typeof(TechTreeCategory))]
    public class CCTechTreeCategory : CCDataCategoryModelBase<TechTreeCategory> {
        [CCMValidationFieldAlias(nameof(TechTreeCategory.icon))]
        public string svgIcon;
        public int uiOrder;

        public override void LoadData() {
            base.LoadData();
            obj.icon = new ThemedSVGAsset(ContentCreationUtil.ResolveAsset<SVGAsset>(svgIcon));
            obj.uiOrder = uiOrder;
        }
    }
}
