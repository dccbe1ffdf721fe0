/*
 * Defines a Language from JSON by its keycode and display name; CCLanguageDataModel refers to it
 * by asset name.
 */
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(Language))]
    public class CCLanguageModel : CCSingleSOModel<Language>
    {
        public string keycode;

        public string displayName;
        
        public override void LoadData()
        {
            obj.keycode = keycode;
            obj.displayName = displayName;
        }
    }
}
