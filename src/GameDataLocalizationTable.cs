/*
 * Localizes every asset in the editor instance of GameData, asking the base class's
 * GetLocalizerFor for a localizer per asset and skipping assets that have none. Three localizers
 * are registered here. Assets are localized with an empty key, and export gathers each matching
 * localizer's table entries into one list.
 */
namespace BelnoTor
{
    using System.Collections.Generic;

    public class GameDataLocalizationTable : LocalizationTable
    {

        protected override void DoLocalize()
        {
            foreach (var asset in GameData.editorInstance.assets)
            {
                var localizer = GetLocalizerFor(asset);
                if (localizer != null)
                {
                    localizer.Localize(asset, string.Empty);
                }
            }
        }

        protected override void AddLocalizers(List<ILocalizer> localizers)
        {
            localizers.Add(new UnityObjectLocalizer());
            localizers.Add(new DelegatingLocalizer());
            localizers.Add(new ResourceNodeLocalizer());
        }

        protected override IEnumerable<LocalizationTableEntry> GetExportedEntries()
        {
            var result = new List<LocalizationTableEntry>();
            foreach (var asset in GameData.editorInstance.assets)
            {
                // The null-conditional call skips assets no registered localizer accepts, the same
                // rule DoLocalize applies with its null check.
                GetLocalizerFor(asset)?.InitializeTable(asset, result);
            }

            return result;
        }
    }
}
