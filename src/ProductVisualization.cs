/*
 * A MonoBehaviour that declares no fields or methods of its own.
 */
using UnityEngine;

namespace BelnoTor
{
    public class ProductVisualization : MonoBehaviour
    {
    }
}
