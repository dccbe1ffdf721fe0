/*
 * A hardcoded table whose single target is its own GameObject, so the base class walks that object
 * and all its children.
 */
namespace BelnoTor
{
    using System.Collections.Generic;
    using UnityEngine;

    public class GameObjectLocalizationTable : HardcodedLocalizationTable
    {
        protected override IEnumerable<Object> GetLocalizationTargets()
        {
            yield return gameObject;
        }
    }
}
