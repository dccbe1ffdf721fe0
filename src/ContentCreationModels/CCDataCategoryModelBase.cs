/*
 * Shared loader for DataCategory and its subtypes. It copies the group and display name and links
 * the parent category by asset name.
 */
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    public class CCDataCategoryModelBase<T> : CCSingleSOModel<T> where T: DataCategory
    {
        public string parentCategory;
        public string categoryGroupName;
        
        /// <summary>
        /// The alias names obj.categoryName, the field where displayName is stored.
        /// </summary>
        [CCMValidationFieldAlias("categoryName")]
        public string displayName;

        public override void LoadData()
        {
            obj.categoryGroupName = categoryGroupName;
            obj.categoryName = displayName;
            // A null or empty parentCategory skips the lookup, so obj keeps whatever parent it
            // already had.
            if (!string.IsNullOrEmpty(parentCategory))
            {
                obj.parentCategory = GameData.instance.GetAsset<DataCategory>(parentCategory);
            }
        }
    }
}
