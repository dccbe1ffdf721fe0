/*
 * Binds a language to its translation keys. The language is resolved by name, and the keys are
 * taken from the ImportedLanguage asset named by data.
 */
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(LanguageData))]
    public class CCLanguageDataModel : CCSingleSOModel<LanguageData>
    {
        public string language;

        public string data;
        
        public override void LoadData()
        {
            obj.language = ContentCreationUtil.ResolveGameDataAsset<Language>(language);
            // The ImportedLanguage asset must resolve, because its keys are read right away.
            obj.keys = ContentCreationUtil.ResolveAsset<ImportedLanguage>(data).keys;
        }
    }
}
