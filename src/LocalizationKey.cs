/*
 * Pins a fixed localization key to a target object on the same GameObject.
 */
namespace BelnoTor
{
    using UnityEngine;

    public class LocalizationKey : MonoBehaviour
    {
        public Object target;
        public string key;
    }
}
