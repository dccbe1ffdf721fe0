/*
 * Writes a savegame whenever the configured key is pressed. The file is named after the name field
 * with a .sav extension and placed under the path field, and the header uses the same name; with
 * the defaults, F1 saves DEBUG.sav.
 */
using System.IO;
using UnityEngine;

namespace BelnoTor
{
    public class DevQuicksave : MonoBehaviour
    {
        [Multiline] public string name = "DEBUG";
        [Multiline] public string path = "C:";
        public KeyCode quicksaveKey = KeyCode.F1;

        private void Update()
        {
            if (Input.GetKeyDown(quicksaveKey))
            {
                SavegameStorage.SaveSavegameAt(GetPath(), ManagerBehaviour<SavegameManager>.instance.CreateSavegame(), GetSavegameHeader());
            }
        }

        private string GetPath()
        {
            return Path.Combine(path, name + ".sav");
        }

        private SavegameHeader GetSavegameHeader()
        {
            return SavegameHeader.Create(name);
        }
    }
}
