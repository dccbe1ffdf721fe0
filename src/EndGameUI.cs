/*
 * Backs the end-game panel. The end-game manager sets condition before opening it, and each
 * bindable property reads score, time and difficulty from the managers every time it is read.
 * Buttons open share links, close the panel, or return to the main menu.
 */
using UnityEngine;

namespace BelnoTor
{
	public class EndGameUI : MonoBehaviour
	{
		public EndGameCondition condition { get; set; }

		[SerializeField]
		private string _cheatMessage;

		[SerializeField]
		private string _twitterUrlFormat;

		[SerializeField]
		private string _discordUrl;

		public string totalAssets => ManagerBehaviour<EndGameManager>.instance.GetFinalScoreTotalAssets().ToString("N0");
		/// <summary>
		/// One is subtracted from both the year and the month, so year 3, month 1 shows as 2 years
		/// and 0 months.
		/// </summary>
		public int    years       => ManagerBehaviour<TimeManager>.instance.year - 1;
		public int    months      => ManagerBehaviour<TimeManager>.instance.month - 1;
		/// <summary>
		/// Shown as a signed percent: 0.25 becomes +25, -0.1 becomes -10, and zero becomes +0.
		/// </summary>
		public string scoreModifier => (ManagerBehaviour<GameParametersManager>.instance.difficulty.scoreModifier * 100).ToString("+0.#;-0.#;+0");
		public int    score         => ManagerBehaviour<EndGameManager>.instance.GetFinalScore();
		public string scoreString   => score.ToString("N0");
		public string title         => condition.GetTitle();
		public string description   => condition.GetDescription();
		public bool   cheated       => ManagerBehaviour<EndGameManager>.instance.usedCheats;
		public bool   isSuccess     => condition.type == EndgameType.SUCCESS;
		public bool   isFailure     => condition.type == EndgameType.FAILURE;

		public void OpenTwitter()
		{
			string url;

			try
			{
				// The score fills the first placeholder. If the format string is malformed, the
				// raw text is used instead, and an empty result opens nothing.
				url = string.Format(_twitterUrlFormat, score);
			}
			catch
			{
				url = _twitterUrlFormat;
			}

			if (string.IsNullOrEmpty(url))
				return;

			Application.OpenURL(url);
		}

		public void OpenDiscord()
		{
			if (string.IsNullOrEmpty(_discordUrl))
				return;

			Application.OpenURL (_discordUrl);
		}

		public void KeepPlaying()
		{
			ManagerBehaviour<FullscreenPanelManager>.instance.ClosePanel();
		}

		/// <summary>
		/// Closes the panel first, then returns to the main menu immediately, passing null.
		/// </summary>
		public void ReturnToMainMenu()
		{
			ManagerBehaviour<FullscreenPanelManager>.instance.ClosePanel();
			CachedManagerBehaviour<MainMenu>.instance.ReturnToMainMenuImmediately(null);
		}
	}
}
