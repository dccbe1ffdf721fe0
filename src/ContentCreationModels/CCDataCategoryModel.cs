/*
 * Makes DataCategory loadable from JSON, reusing the loading logic of CCDataCategoryModelBase
 * unchanged.
 */
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(DataCategory))]
    public class CCDataCategoryModel : CCDataCategoryModelBase<DataCategory>
    {
    }
}
