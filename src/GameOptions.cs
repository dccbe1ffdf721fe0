using System;

namespace BelnoTor
{
	/// <summary>
	/// The player's settings, read by the game wherever they matter.
	/// </summary>
	public static class GameOptions
	{
		public enum WhenToShow
		{
			Never,
			Always
		}

		public static string playerName = "Player";
		public static int playerColorIndex = 0;
		public static CurrencyFormat currencyFormat = CurrencyFormat.NUMBER;
		public static WhenToShow showIncomePopups = WhenToShow.Always;
		public static WhenToShow showExpensePopups = WhenToShow.Always;
		public static bool seasons = true;
		/// <summary>
		/// Whether the game pauses while an auction runs.
		/// </summary>
		public static bool slowGameOnAuctions = true;
		public static bool mouseBuildingRotation = true;
		public static float soundEffectsValue = 1f;
		public static float soundUiVolume = 1f;
		public static float uiScale = 1f;
		public static bool demolishConfirmation = true;
		public static HelpType helpType = HelpType.All;

		/// <summary>
		/// Real-time seconds between autosaves, and how many autosave slots are used in turn.
		/// </summary>
		public static float autosaveInterval = 600f;
		public static int autosaveSlots = 3;

		/// <summary>
		/// Raised when changed settings take effect.
		/// </summary>
		public static event Action GameOptionsApplied;
	}
}
