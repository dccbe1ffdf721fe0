/*
 * Stores keybinding overrides as indented JSON in a folder under the user's Documents, mapping
 * each button name to its key list. Initialize must run first: it fixes the folder and file paths
 * and creates the folder. Saving writes only entries whose keys differ from the button's own keys.
 * Loading applies stored keys to buttons found by name and leaves the others unchanged.
 */
namespace BelnoTor
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Newtonsoft.Json;
    using UnityEngine;

    public class InputSerializer
    {
        [System.Serializable]
        private class InputEntryModel
        {
            public Key[] keys;
        }

        /// <summary>
        /// This is appended straight onto the Documents path, which is why it has slashes on both
        /// sides.
        /// </summary>
        private const string KeybindingsPath = "/RiseOfIndustry/";
        private const string KeybindingsFileName = "Keybindings";
        private string keybindingsPath;
        private string keybindingsFilePath;

        public void Initialize()
        {
            // Paths are worked out once per instance; later calls only check again that the folder
            // exists.
            if (keybindingsPath == null)
            {
                keybindingsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + KeybindingsPath;
            }

            if (!Directory.Exists(keybindingsPath))
            {
                Directory.CreateDirectory(keybindingsPath);
            }

            if (keybindingsFilePath == null)
            {
                keybindingsFilePath = Path.Combine(keybindingsPath, "Keybindings.json");
            }
        }

        public void SaveOverridesToDisk(IDictionary<InputButton, InputManager.InputEntry> inputMap)
        {
            var exportObject = new Dictionary<string, InputEntryModel>();
            foreach (var pair in inputMap)
            {
                // Compares the button's own keys with the entry's keys in order; only entries that
                // differ are written. Two buttons with the same name would make Add throw.
                if (!pair.Key.keys.SequenceEqual(pair.Value.keys))
                {
                    exportObject.Add(pair.Key.name, new InputEntryModel {keys = pair.Value.keys});
                }
            }

            // File.Create overwrites the existing file, so any override not written in this call
            // is gone from disk.
            using (FileStream stream = File.Create(keybindingsFilePath))
            using (TextWriter writer = new StreamWriter(stream))
            using (JsonWriter jsonWriter = new JsonTextWriter(writer))
            {
                var encoder = new JsonSerializer();
                encoder.Formatting = Formatting.Indented;
                encoder.Serialize(jsonWriter, exportObject);
            }
        }

        public void LoadFromDisk(IDictionary<string, InputButton> buttonNameMap, IDictionary<InputButton, InputManager.InputEntry> inputMap)
        {
            if (!File.Exists(keybindingsFilePath)) return;

            using (FileStream stream = File.OpenRead(keybindingsFilePath))
            using (TextReader reader = new StreamReader(stream))
            using (JsonReader jsonReader = new JsonTextReader(reader))
            {
                var decoder = new JsonSerializer();
                // Stored names missing from buttonNameMap are ignored. Every button the name map
                // returns needs an entry in inputMap, since the indexer reads it directly.
                var importObject = decoder.Deserialize<Dictionary<string, InputEntryModel>>(jsonReader);
                foreach (var pair in importObject)
                {
                    if (buttonNameMap.TryGetValue(pair.Key, out var inputButton))
                    {
                        inputMap[inputButton].keys = pair.Value.keys;
                    }
                }
            }
        }
    }
}
