/*
 * Fills a HelpInfo from JSON: the guid and info text are copied, and the category and image are
 * resolved from their names.
 */
using Newtonsoft.Json;
using Object = UnityEngine.Object;

namespace BelnoTor.ContentCreationModels
{
    public class CCHelpInfoModel : CCSingleSOModel<HelpInfo>
    {
        public string guid;
        public string category;
        public string info;
        public string image;
    
        public override void LoadData()
        {
            obj.guid = guid;
            // category is looked up as a named HelpCategory game data asset, and image as a
            // Texture asset.
            obj._category = ContentCreationUtil.ResolveGameDataAsset<HelpCategory>(category);
            obj.info = info;
            obj.image = ContentCreationUtil.ResolveAsset<UnityEngine.Texture>(image);
        }
    }
}
