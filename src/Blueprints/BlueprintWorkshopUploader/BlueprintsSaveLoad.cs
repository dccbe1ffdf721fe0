/*
 * Stores blueprints as indented JSON files named after the blueprint with the .layout extension.
 * They go either in the local save folder or in a single upload folder under the persistent data
 * path, which is wiped and rebuilt for each upload. Loading reads every local .layout file and
 * then every subscribed workshop file, and restores each blueprint's name from its file name
 * rather than from the JSON.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Blueprints.BlueprintWorkshopUploader
{
    /// <summary>
    /// Writes blueprints as ".layout" files, named after the blueprint, beside their previews; a
    /// blueprint to upload goes alone in a folder of its own, which becomes the workshop item's
    /// content.
    /// </summary>
    public static class BlueprintsSaveLoad
    {
        private static string contentFolderForUploading => Path.Combine(Application.persistentDataPath, "BlueprintUpload");

        /// <summary>
        /// Lets the deserializer construct a Blueprint through a non-public parameterless
        /// constructor.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor };

        public static string GenerateContentFolderForUploading(Blueprint blueprint)
        {
            // Deleting first leaves exactly one blueprint in the upload folder, whatever a
            // previous upload left behind.
            RemoveContentFolderForUploading();
            string folder = contentFolderForUploading;
            Directory.CreateDirectory(folder);
            Write(folder, blueprint);
            return folder;
        }

        public static void RemoveContentFolderForUploading()
        {
            if (Directory.Exists(contentFolderForUploading))
            {
                Directory.Delete(contentFolderForUploading, true);
            }
        }

        public static void Save(Blueprint blueprint)
        {
            Directory.CreateDirectory(BlueprintScreenshotMaker.saveFilesPath);
            Write(BlueprintScreenshotMaker.saveFilesPath, blueprint);
        }

        private static void Write(string folder, Blueprint blueprint)
        {
            // An existing file of the same name is overwritten, so saving two blueprints under one
            // name keeps only the latest.
            File.WriteAllText(Path.Combine(folder, blueprint.name + ".layout"), JsonConvert.SerializeObject(blueprint, Formatting.Indented));
        }

        /// <summary>
        /// The player's own blueprints, then those of the subscribed workshop items.
        /// </summary>
        public static List<Blueprint> LoadAll()
        {
            var blueprints = new List<Blueprint>();
            if (Directory.Exists(BlueprintScreenshotMaker.saveFilesPath))
            {
                foreach (string file in Directory.GetFiles(BlueprintScreenshotMaker.saveFilesPath, "*.layout"))
                {
                    blueprints.Add(Load(file));
                }
            }

            foreach (string file in BlueprintWorkshopAPI.GetAllSubscribedBlueprints())
            {
                Blueprint blueprint = Load(file);
                // Only workshop blueprints get this flag set here, which tells them apart from the
                // player's own.
                blueprint.isLoadedFromWorkshop = true;
                blueprints.Add(blueprint);
            }
            return blueprints;
        }

        private static Blueprint Load(string file)
        {
            Blueprint blueprint = JsonConvert.DeserializeObject<Blueprint>(File.ReadAllText(file), settings);
            // The file name decides the name: a renamed file loads under its new name.
            blueprint.SetName(Path.GetFileNameWithoutExtension(file));
            return blueprint;
        }
    }
}
