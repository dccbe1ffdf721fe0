/*
 * Defines a money overview entry from JSON. Its name, type and UI order are copied, and the listed
 * bill categories are resolved into a list.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(MoneyOverviewCategory))]
    public class CCMoneyOverviewCategoryModel : CCSingleSOModel<MoneyOverviewCategory>
    {
        public string displayName;
        
        /// <summary>
        /// The JSON gives the type as a MoneyOverviewCategory.Type member name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public MoneyOverviewCategory.Type type;
        
        public int uiOrder;
        
        public string[] billCategories;

        public override void LoadData()
        {
            obj.displayName = displayName;
            obj.type = type;
            obj.uiOrder = uiOrder;
            // billCategories holds MoneyBillCategory asset names, resolved together through
            // ResolveAssets and turned into a List.
            obj.billCategories = ContentCreationUtil.ResolveAssets<MoneyBillCategory>(billCategories).ToList();
        }
    }
}
