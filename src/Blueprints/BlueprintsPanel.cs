using BelnoTor;
using UnityEngine;

namespace Blueprints
{
    /// <summary>
    /// The panel listing the player's blueprints. It registers itself on Awake and starts hidden;
    /// opening it closes the construction bar's menu.
    /// </summary>
    public class BlueprintsPanel : MonoBehaviour
    {
        public static BlueprintsPanel instance { get; private set; }

        public bool isOpen => gameObject.activeSelf;

        private void Awake()
        {
            instance = this;
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void Toggle(ConstructionBarBuiltInBehaviours constructionBar)
        {
            if (isOpen)
            {
                Hide();
                return;
            }
            constructionBar.constructionBar.menu.Close();
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
