/*
 * A pause menu whose active state is the pause itself. Enabling it saves and zeroes
 * Time.timeScale, disabling it restores the saved value, and Escape deactivates it. A static
 * instance, set in Awake or found by search, lets OpenPauseMenu activate the menu from anywhere.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Diagnostics;

namespace BelnoTor
{
    public class PauseMenuHelper : MonoBehaviour
    {
        public static PauseMenuHelper _instance;
        public static PauseMenuHelper instance
        {
            get
            {
                if (_instance == null)
                {
                    // Searches only when the last attempt was more than one frame ago. A miss on
                    // frame 10 blocks frame 11 and allows frame 12.
                    if (lastSearchCheckFrameCount < (Time.frameCount - 1))
                    {
                        _instance = FindObjectOfType<PauseMenuHelper>();
                    }
                    lastSearchCheckFrameCount = Time.frameCount;
                }
                return _instance;
            }
        }
        private static int lastSearchCheckFrameCount = -1;

        /// <summary>
        /// Holds the time scale from before the menu opened, which OnDisable writes back.
        /// </summary>
        private float beforeOpenened = 1f;

        public void OnEnable()
        {
            beforeOpenened = Time.timeScale;
            Time.timeScale = 0;
        }
        public void Awake()
        {
            _instance = this;
        }
        public void OnDisable()
        {
            Time.timeScale = beforeOpenened;
        }

        public static void OpenPauseMenu()
        {
            instance.gameObject.SetActive(true);
        }

        public void ExitToDesktop()
        {
            if (!Application.isEditor)
            {
                Process process = Process.GetCurrentProcess();
                process.Kill();
            }
        }

        public void ExitToMainMenu()
        {
            SceneManager.LoadScene("MainMenu");
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                gameObject.SetActive(false);
            }
        }
        
    }
}
