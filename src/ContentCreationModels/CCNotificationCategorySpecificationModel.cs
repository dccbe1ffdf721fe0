/*
 * Defines a notification category from JSON. Its only field, displayName, is stored as
 * obj.categoryName, as the alias records.
 */
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(NotificationCategorySpecification))]
    public class CCNotificationCategorySpecificationModel : CCSingleSOModel<NotificationCategorySpecification>
    {
        [CCMValidationFieldAlias("categoryName")]
        public string displayName;

        public override void LoadData()
        {
            obj.categoryName = displayName;
        }
    }
}
