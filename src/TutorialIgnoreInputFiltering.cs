/*
 * Marker component with a single flag, applyToChildren, which defaults to true.
 */
using UnityEngine;

namespace BelnoTor
{
    public class TutorialIgnoreInputFiltering : MonoBehaviour
    {
        public bool applyToChildren = true;
    }
}
