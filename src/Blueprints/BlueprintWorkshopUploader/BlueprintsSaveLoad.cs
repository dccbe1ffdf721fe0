using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Blueprints.BlueprintWorkshopUploader
{
    /// <summary>
    /// Writes blueprints as ".layout" files; a blueprint to upload goes alone in a folder of its
    /// own, which becomes the workshop item's content.
    /// </summary>
    public static class BlueprintsSaveLoad
    {
        private static string contentFolderForUploading => Path.Combine(Application.persistentDataPath, "BlueprintUpload");

        public static string GenerateContentFolderForUploading(Blueprint blueprint)
        {
            RemoveContentFolderForUploading();
            string folder = contentFolderForUploading;
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, blueprint.name + ".layout"), JsonConvert.SerializeObject(blueprint, Formatting.Indented));
            return folder;
        }

        public static void RemoveContentFolderForUploading()
        {
            if (Directory.Exists(contentFolderForUploading))
            {
                Directory.Delete(contentFolderForUploading, true);
            }
        }
    }
}
