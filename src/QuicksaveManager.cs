/*
 * Handles quicksave and quickload keys: it saves to a fixed "Quicksave" slot with the same
 * animation and input-lock sequence as autosave, and loads that slot by starting the game from its
 * file. Both keys are registered with the InputManager as block-handled buttons when the singleton
 * starts and removed on destroy. A lock counter lets other code refuse quicksaves without
 * affecting quickload.
 */
using System.Collections;
using UnityEngine;

namespace BelnoTor
{
	public class QuicksaveManager : ManagerBehaviour<QuicksaveManager>, IInputButtonBlockHandler
	{
		[GameDataObjectProperty(typeof(InputButton))]
		public InputButton quickSaveButton;

		[GameDataObjectProperty(typeof(InputButton))]
		public InputButton quickLoadButton;

		public string animationName = "autosave-animation";

		public Animator uiAnimation;

		public float uiAnimationSaveDelay;

		public float uiAnimationDisableDelay;

		/// <summary>
		/// True while at least one Lock call has not been matched by Unlock; two Locks need two
		/// Unlocks.
		/// </summary>
		public bool isLocked
		{
			get
			{
				return lockCounter > 0;
			}
		}

		private int lockCounter;

		protected override void InitializeSingletonInstance()
		{
			InputManager.instance.SetBlockHandler(this, new[] { quickSaveButton, quickLoadButton });
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			InputManager.instance.RemoveBlockHandler(this, new[] { quickSaveButton, quickLoadButton });
		}

		/// <summary>
		/// Returns the same tutorial and demo check that Update uses, whichever button is asked
		/// about.
		/// </summary>
		public bool ShouldBlock(InputButton button)
		{
			return CanQuickSaveOrLoad();
		}

		public void Update()
		{
			if (!CanQuickSaveOrLoad()) {
				return;
			}

			// Quicksave locks input while it writes, so key presses during a running save are
			// ignored here.
			if (InputManager.IsInputLocked) {
				return;
			}

			if (InputManager.GetButtonDown(quickSaveButton)) {
				// The lock is checked only for saving; quickload below still runs while locked.
				if (isLocked) {
					Debug.LogWarning("Quicksave refused: quicksaving is locked right now.");
				} else {
					StartCoroutine(Quicksave());
				}
			}
			if (InputManager.GetButtonDown(quickLoadButton)) {
				Quickload();
			}
		}

		public void Lock()
		{
			lockCounter++;
		}

		public void Unlock()
		{
			lockCounter--;
		}

		/// <summary>
		/// Sets the counter straight to zero, whatever number of Lock calls are still open.
		/// </summary>
		public void ForceUnlock()
		{
			lockCounter = 0;
		}

		private bool CanQuickSaveOrLoad()
		{
			return !ManagerBehaviour<TutorialManager>.instance.isTutorialActive && !GameVersion.Get().demo;
		}

		private void Quickload()
		{
			// With no existing "Quicksave" file the key does nothing.
			if (SavegameStorage.SavegameExists("Quicksave")) {
				// The load source is staged first, and StartGame is called only afterwards.
				WorldStartupParameters.Stage(new WorldStartupParameters.WorldSourceLoad(SavegameStorage.GetSavegamePath("Quicksave")));
				CachedManagerBehaviour<MainMenu>.instance.StartGame();
			}
		}

		private IEnumerator Quicksave()
		{
			uiAnimation.gameObject.SetActive(true);
			uiAnimation.Play(animationName, -1, 0f);
			yield return new WaitForSecondsRealtime(uiAnimationSaveDelay);
			string name = "Quicksave";
			InputManager.instance.LockInput();
			// A failing save is logged, and input is still unlocked after the three end-of-frame
			// waits.
			try {
				SavegameStorage.SaveSavegame(name, ManagerBehaviour<SavegameManager>.instance.CreateSavegame(), SavegameHeader.Create(name));
			} catch (System.Exception e) {
				Debug.LogError("Quicksave failed! See exception: ");
				Debug.LogException(e);
			}
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			InputManager.instance.UnlockInput();
			yield return new WaitForSecondsRealtime(uiAnimationDisableDelay);
			uiAnimation.gameObject.SetActive(false);
		}
	}
}
