/*
 * Shows a popup after timeToWait seconds of real time, pausing the game and deactivating the
 * EscapeControl object while it is open. ContinuePlaying hides it, restores the time scale and
 * restarts the wait, so the popup appears again every timeToWait seconds of play.
 */
using UnityEngine;

namespace BelnoTor
{
	public class EndPopup : MonoBehaviour
	{
		public int timeToWait;

		private CanvasGroup _canvasGroup;
		private float _started;
		private float _prevTimeScale;

		private void Start()
		{
			_canvasGroup = GetComponentInParent<CanvasGroup>();
			_canvasGroup.alpha = 0;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			_started = Time.realtimeSinceStartup;
		}

		private void Update()
		{
			// Real time is not scaled, so it keeps running while Time.timeScale is 0. With
			// timeToWait 600 the popup opens ten minutes after the last start.
			if (_started + timeToWait < Time.realtimeSinceStartup)
			{
				Open();
				enabled = false;
			}
		}

		private void Open()
		{
			_canvasGroup.alpha = 1;
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;
			_prevTimeScale = Time.timeScale;
			Time.timeScale = 0;
			ManagerBehaviour<EscapeControl>.instance.gameObject.SetActive(false);
		}

		private void Hide()
		{
			_canvasGroup.alpha = 0;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			Time.timeScale = _prevTimeScale;
			ManagerBehaviour<EscapeControl>.instance.gameObject.SetActive(true);
		}

		public void OpenForums()
		{
			Application.OpenURL("http://www.gameforums.example/forums");
		}

		public void ContinuePlaying()
		{
			Hide();
			_started = Time.realtimeSinceStartup;
			enabled = true;
		}
	}
}
