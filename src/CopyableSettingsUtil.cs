/*
 * Copies settings between two game objects by pairing their ICopyableSettings components in the
 * order GetComponents returns them, with each source component writing into its counterpart. The
 * first pair that is null or of different types logs an error and stops the copy, leaving pairs
 * already copied as they are. For example, source [A, B] and target [A, C] copy A and then stop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    public static class CopyableSettingsUtil
    {
        public static void CopySettings(GameObject source, GameObject target)
        {
            List<ICopyableSettings> sourceSettings = ListPool<ICopyableSettings>.Get();
            List<ICopyableSettings> targetSettings = ListPool<ICopyableSettings>.Get();
            source.GetComponents(results : sourceSettings);
            target.GetComponents(results : targetSettings);

            for (int i = 0; i < sourceSettings.Count; i++)
            {
                var sourceSetting = sourceSettings[index : i];
                var targetSetting = targetSettings[index : i];
                if (sourceSetting == null || targetSetting == null || sourceSetting.GetType() != targetSetting.GetType())
                {
                    Debug.LogError(message : "Tried to copy settings from an object that has other types returned by GetComponents. Skipping copy!");
                    return;
                }
            
                sourceSetting.WriteMySettingsTo(target : targetSetting);
            }

            ListPool<ICopyableSettings>.Return(list : sourceSettings);
            ListPool<ICopyableSettings>.Return(list : targetSettings);
        }
    }
}
