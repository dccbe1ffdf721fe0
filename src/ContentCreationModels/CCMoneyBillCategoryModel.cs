/*
 * Loads a money bill category from JSON. Its display name becomes obj.categoryName, and its SVG
 * icon is resolved by asset name.
 */
using Newtonsoft.Json;
using Object = UnityEngine.Object;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(MoneyBillCategory))]
    public class CCMoneyBillCategoryModel : CCSingleSOModel<MoneyBillCategory>
    {
        /// <summary>
        /// The alias records the target field name, categoryName.
        /// </summary>
        [CCMValidationFieldAlias("categoryName")]
        public string displayName;
        
        public string svgIcon;
    
        public override void LoadData()
        {
            obj.categoryName = displayName;
            obj.svgIcon = ContentCreationUtil.ResolveAsset<SVGImporter.SVGAsset>(svgIcon);
        }
    }
}
