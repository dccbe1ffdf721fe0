using System.Collections;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Runs the world loading steps one after another, one step per frame, and shows what is being
	/// done and the overall progress.
	/// </summary>
	public class WorldLoadingScreen : ManagerBehaviour<WorldLoadingScreen>
	{
		public string stateText { get; private set; }

		/// <summary>
		/// Overall progress from 0 to 1; every step has an equal share.
		/// </summary>
		public float progress { get; private set; }

		public bool isLoading { get; private set; }

		public void StartLoading(IEnumerator<WorldLoadState>[] steps)
		{
			isLoading = true;
			progress = 0f;
			StartCoroutine(LoadRoutine(steps));
		}

		private IEnumerator LoadRoutine(IEnumerator<WorldLoadState>[] steps)
		{
			for (int i = 0; i < steps.Length; i++)
			{
				while (steps[i].MoveNext())
				{
					WorldLoadState state = steps[i].Current;
					stateText = state.stateText;
					progress = (i + state.percentage) / steps.Length;
					yield return null;
				}
			}

			progress = 1f;
			isLoading = false;
		}
	}
}
