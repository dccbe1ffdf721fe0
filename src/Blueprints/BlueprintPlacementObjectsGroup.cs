using BelnoTor;
using UnityEngine;

namespace Blueprints
{
    /// <summary>
    /// The previews of a blueprint being placed, moved and turned as one around the blueprint's
    /// central position.
    /// </summary>
    public class BlueprintPlacementObjectsGroup
    {
        public readonly ReplaceMaterialHelper replaceMaterialHelper = new ReplaceMaterialHelper();

        public Vector3 position;

        public Quaternion rotation = Quaternion.identity;

        /// <summary>
        /// A position saved relative to the blueprint's centre, turned with the group and moved to
        /// where the group stands.
        /// </summary>
        public Vector3 GetChildPosConsideringRotation(Vector3 localPosition)
        {
            return position + rotation * localPosition;
        }
    }
}
