using UnityEngine;

namespace Blueprints.BlueprintWorkshopUploader
{
    /// <summary>
    /// Where the previews of blueprints are kept, one image named after each blueprint.
    /// </summary>
    public static class BlueprintScreenshotMaker
    {
        public static string saveFilesPath => System.IO.Path.Combine(Application.persistentDataPath, "Blueprints");
    }
}
