/*
 * Colors the speed buttons to show the game speed level, and runs the pause button's loop
 * animation while the game is paused. It subscribes to SpeedControls level changes from Start
 * until OnDestroy. When the world becomes ready, it takes colors from the theme and refreshes the
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

namespace BelnoTor
{
    public class SpeedControlsViewModel : MonoBehaviour, IWorldReadyListener
    {
        public string themeKey;
        public Color activeColor;
        public Color normalColor;
        public LoopAnimationController pauseButton;

        private SVGImage[] _speedButtons;

        private void UpdateButtons(int level)
        {
            if (_speedButtons == null)
            {
                // Found once, inactive children included, and their child order is the level
                // order.
                _speedButtons = GetComponentsInChildren<SVGImage>(true);
            }

            for (var i = 0; i < _speedButtons.Length; i++)
            {
                // Button i lights up when i <= level. Level 1 lights buttons 0 and 1, while level
                // -1 lights none and starts the pause animation.
                _speedButtons[i].color = i <= level ? activeColor : normalColor;
            }
            pauseButton.enabled = level == -1;
        }

        public void SetLevel(int level)
        {
            ManagerBehaviour<SpeedControls>.instance.SetLevel(level);
            ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new SpeedChangeEvent(true));
        }

        public void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            var theme = ManagerBehaviour<ThemeManager>.instance.theme;
            if (theme != null)
            {
                var uiColor = theme.GetUIColorProvider(themeKey);
                if (uiColor != null)
                {
                    activeColor = uiColor.GetVariation().active;
                    normalColor = uiColor.GetVariation().normal;
                }
            }
            UpdateButtons(ManagerBehaviour<SpeedControls>.instance.level);
        }

        private void Start()
        {
            ManagerBehaviour<SpeedControls>.instance.onLevelChangeEvent += OnLevelChange;
        }

        private void OnDestroy()
        {
            // Unity's truth test skips unsubscribing when the manager has already been destroyed.
            if (ManagerBehaviour<SpeedControls>.instance)
            {
                ManagerBehaviour<SpeedControls>.instance.onLevelChangeEvent -= OnLevelChange;
            }
        }

        private void OnLevelChange(int level)
        {
            UpdateButtons(level);
        }
    }
}
