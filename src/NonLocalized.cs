namespace BelnoTor
{
    using UnityEngine;

    /// <summary>
    /// Keeps this object and its children out of the hardcoded localization tables.
    /// </summary>
    public class NonLocalized : MonoBehaviour
    {
    }
}
