using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Counts notable player actions for the game's statistics.
	/// </summary>
	public class AnalyticsManager : CachedManagerBehaviour<AnalyticsManager>
	{
		public DataCategory carFacilityCategory;

		public int buildingsConstructed { get; private set; }

		public int carFactoriesConstructed { get; private set; }

		public void BuidingConstructed(Building building)
		{
			this.buildingsConstructed++;
		}

		public void CarFactoryConstructed(Building building)
		{
			this.carFactoriesConstructed++;
		}

		/// <summary>
		/// Money the local player borrowed, starter loan left out.
		/// </summary>
		public float loansTakenOut { get; private set; }

		public void LoanTakenOut(float amount)
		{
			this.loansTakenOut += amount;
		}

		/// <summary>
		/// Year the local player won in (counted from 0) and the final score; -1 until won.
		/// </summary>
		public int wonInYear { get; private set; } = -1;

		public int finalScore { get; private set; }

		public void PlayerWon(int year, int score)
		{
			this.wonInYear = year;
			this.finalScore = score;
			Debug.Log($"Player won in year {year} with score {score}.");
		}

		public DifficultyScreenViewModel.GameMode startedGameMode { get; private set; }

		public int startedPreset { get; private set; }

		public void StartingNewGame(DifficultyScreenViewModel.GameMode gameMode, int preset, int size, float regionSize)
		{
			this.startedGameMode = gameMode;
			this.startedPreset = preset;
			Debug.Log($"Starting new {gameMode} game: preset {preset}, size {size}, region size {regionSize}.");
		}
	}
}
