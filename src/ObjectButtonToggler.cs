/*
 * Flips a GameObject's active state and a Behaviour's enabled flag when an input button is
 * pressed. While enabled, it registers InputManager's default blocker for that button and removes
 * it again when disabled.
 */
namespace BelnoTor
{
    using UnityEngine;

    public class ObjectButtonToggler : MonoBehaviour
    {
        public bool ignoreInputFields;
        public GameObject gameObjectTarget;
        public Behaviour componentTarget;
        public InputButton button;

        private void OnEnable()
        {
            if (button)
            {
                InputManager.instance.SetBlockHandler(InputManager.defaultBlocker, button);
            }
        }

        private void OnDisable()
        {
            if (button)
            {
                InputManager.instance.RemoveBlockHandler(InputManager.defaultBlocker, button);
            }
        }

        private void Update()
        {
            if (InputManager.GetButtonDown(button))
            {
                // With ignoreInputFields set, the toggle fires even while text is being typed into
                // UI; otherwise typing suppresses it. Either target may be unset, and each is
                // toggled on its own.
                if (ignoreInputFields || !Utils.IsInputtingTextToUI())
                {
                    if (gameObjectTarget)
                    {
                        gameObjectTarget.SetActive(!gameObjectTarget.activeSelf);
                    }
                    if (componentTarget)
                    {
                        componentTarget.enabled = !componentTarget.enabled;
                    }
                }
            }
        }
    }
}
