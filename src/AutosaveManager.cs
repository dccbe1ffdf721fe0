/*
 * Runs a timed autosave that shows a UI animation, writes a savegame under a rotating slot name,
 * and briefly locks input. Update adds up unscaled frame time only while autosaving is allowed and
 * starts the Autosave coroutine once the interval is reached. The coroutine reads the shared
 * autosaveSlotId when it builds the save name, and the animator is shown for the whole run and
 * hidden at its end.
 */
using System.Collections;
using UnityEngine;

namespace BelnoTor
{
	public class AutosaveManager : ManagerBehaviour<AutosaveManager>
	{
		public int autosaveSlotId = 1;

		public string animationName = "autosave-animation";

		[Header("Debug")]
		public float timePassedSinceLastAutosave;

		public Animator uiAnimation;

		public float uiAnimationSaveDelay;

		public float uiAnimationDisableDelay;

		public void Update()
		{
			if (!CanAutoSave()) {
				return;
			}

			// Unscaled time keeps the timer running while the game's time scale is changed. Time
			// during a tutorial or in the demo is skipped but not reset, so the count picks up
			// again afterwards.
			timePassedSinceLastAutosave += Time.unscaledDeltaTime;
			if (timePassedSinceLastAutosave >= GameOptions.autosaveInterval) {
				try {
					StartCoroutine(Autosave());
				} catch (System.Exception e) {
					Debug.LogException(e);
				}
				// Slot ids cycle from 1 to GameOptions.autosaveSlots: with 3 slots the id goes 1,
				// 2, 3, 1.
				autosaveSlotId++;
				if (autosaveSlotId > GameOptions.autosaveSlots) {
					autosaveSlotId = 1;
				}
				timePassedSinceLastAutosave = 0f;
			}
		}

		private bool CanAutoSave()
		{
			return !ManagerBehaviour<TutorialManager>.instance.isTutorialActive && !GameVersion.Get().demo;
		}

		private IEnumerator Autosave()
		{
			uiAnimation.gameObject.SetActive(true);
			uiAnimation.Play(animationName, -1, 0f);
			// The realtime wait lets the animation start before the save work begins.
			yield return new WaitForSecondsRealtime(uiAnimationSaveDelay);
			string name = $"Autosave {autosaveSlotId}";
			InputManager.instance.LockInput();
			// The save exception is caught and logged so that the coroutine still reaches
			// UnlockInput below.
			try {
				SavegameStorage.SaveSavegame(name, ManagerBehaviour<SavegameManager>.instance.CreateSavegame(), SavegameHeader.Create(name));
			} catch (System.Exception e) {
				Debug.LogError("Savegame exception on autosave!");
				Debug.LogException(e);
			}
			// Input stays locked for three more frames after the save before it is unlocked.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			InputManager.instance.UnlockInput();
			yield return new WaitForSecondsRealtime(uiAnimationDisableDelay);
			uiAnimation.gameObject.SetActive(false);
		}
	}
}
