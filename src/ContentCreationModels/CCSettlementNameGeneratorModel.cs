/*
 * Fills a SettlementNameGenerator from JSON by assigning every field straight across, with no
 * asset lookup and no check on the length limits. The three string arrays end up shared between
 * the model and the generator rather than copied.
 */
namespace BelnoTor.ContentCreationModels {
    [ContentCreationModel(entityType = typeof(SettlementNameGenerator))]
    public class CCSettlementNameGeneratorModel : CCSingleSOModel<SettlementNameGenerator> {
        public string[] trainingNames;
        public int order;
        public int minLength;
        public int hardMaxLength;
        public int softMaxLength;
        public string language;
        public string[] forbiddenPhrases;
        public string[] forbiddenLastWords;

        public override void LoadData() {
            obj.trainingNames = trainingNames;
            obj.order = order;
            obj.minLength = minLength;
            obj.hardMaxLength = hardMaxLength;
            obj.softMaxLength = softMaxLength;
            obj.language = language;
            obj.forbiddenPhrases = forbiddenPhrases;
            obj.forbiddenLastWords = forbiddenLastWords;
        }
    }
}
