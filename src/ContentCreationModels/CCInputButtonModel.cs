/*
 * Loads an input button definition from JSON. Its keys, display text, ordering and debug flag are
 * copied onto an InputButton, and its category is resolved by name.
 */
using Newtonsoft.Json;

namespace BelnoTor.ContentCreationModels
{
    public class CCInputButtonModel : CCSingleSOModel<InputButton>
    {
        public string category;

        public string unityButtonKey;

        public Key[] keys;
        
        /// <summary>
        /// When the JSON omits sensitivity, it defaults to 1000.
        /// </summary>
        public float sensitivity = 1000;

        public string displayName;

        public string description;

        public int uiOrder;

        public bool debugButton;

        public override void LoadData()
        {   
            // Only category needs a lookup, as a ButtonCategory; every other field is copied
            // directly.
            obj.category = ContentCreationUtil.ResolveGameDataAsset<ButtonCategory>(category);
            obj.unityButtonKey = unityButtonKey;
            obj.keys = keys;
            obj.sensitivity = sensitivity;
            obj.displayName = displayName;
            obj.description = description;
            obj.uiOrder = uiOrder;
            obj.debugButton = debugButton;
        }
    }
}
