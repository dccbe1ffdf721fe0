/*
 * Decides whether a game module, or an asset manifest tied to one, may load by looking up the
 * module id in a fixed table of app ids.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

namespace BelnoTor
{
    public static class DlcManager
    {
        private static readonly Dictionary<string, uint> APP_ID_TABLE = new Dictionary<string, uint>
        {
            {"92a10bbb-99f4-4aef-96e1-fdac26417c81", uint.MaxValue}, //Rise of Industry
            {"50d8d32f-4e87-4b6d-86a2-903d8149eb35", 0}, //NioH DLC
        };
        
        /// <summary>
        /// Unknown ids are refused, and the uint.MaxValue entry loads unconditionally. Any other
        /// entry loads only if Steam is initialized and reports that DLC as installed; an exception
        /// from Steam is logged and counts as not installed.
        /// </summary>
        public static bool CanLoadGameModule(GameModule module)
        {
            if (!APP_ID_TABLE.TryGetValue(module.id, out uint appID))
            {
                return false;
            }

            if (appID == uint.MaxValue)
            {
                return true;
            }

            try
            {
                if (SteamManager.Initialized)
                {
                    return SteamApps.BIsDlcInstalled((AppId_t)appID);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// A manifest with no game module always loads.
        /// </summary>
        public static bool CanLoadManifest(AssetManifest manifest)
        {
            return manifest.gameModule == null || CanLoadGameModule(manifest.gameModule);
        }
    }
}
