using BelnoTor;
using UnityEngine;

namespace Blueprints.BuildModes
{
    /// <summary>
    /// Making a blueprint from a selection of the local player's buildings and roads.
    /// </summary>
    public class BlueprintCreateMode : MonoBehaviour
    {
        /// <summary>
        /// Only the local player's own modules go into a blueprint.
        /// </summary>
        public static bool ModuleAllowedForBlueprint(Module module)
        {
            return module && module.building && Equals(module.building.GetOwner(), Player.localPlayer);
        }
    }
}
