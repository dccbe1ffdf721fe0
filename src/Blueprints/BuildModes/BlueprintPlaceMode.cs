using BelnoTor;
using UnityEngine;

namespace Blueprints.BuildModes
{
    /// <summary>
    /// Placing a blueprint: its previews show valid and invalid objects in these materials.
    /// </summary>
    public class BlueprintPlaceMode : ManagerBehaviour<BlueprintPlaceMode>
    {
        public Material validObjectMaterial;

        public Material invalidObjectMaterial;
    }
}
