/*
 * Loads a notification type from JSON. Description, message, click behaviour and priority are
 * copied onto a NotificationSpecification, while the category and icon are looked up by name.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Object = UnityEngine.Object;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(NotificationSpecification))]
    public class CCNotificationSpecificationModel : CCSingleSOModel<NotificationSpecification>
    {
        public string category;
        public string description;
        public bool dismissWhenClicked;

        /// <summary>
        /// The alias names obj.icon, where the resolved SVG asset is stored.
        /// </summary>
        [CCMValidationFieldAlias("icon")] 
        public string svgIcon;
        public string message;
        /// <summary>
        /// The JSON gives the priority as the name of a NotificationPriority member.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public NotificationPriority priority;

        public override void LoadData()
        {
            // category must name a NotificationCategorySpecification, such as one loaded by
            // CCNotificationCategorySpecificationModel.
            obj.category = ContentCreationUtil.ResolveGameDataAsset<NotificationCategorySpecification>(category);
            obj.icon = ContentCreationUtil.ResolveAsset<SVGImporter.SVGAsset>(svgIcon);
            obj.description = description;
            obj.dismissWhenClicked = dismissWhenClicked;
            obj.message = message;
            obj.priority = priority;
        }
    }
}
