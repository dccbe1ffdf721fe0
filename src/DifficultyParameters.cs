/*
 * Serializable so Unity can store it in assets and components. Of the flags only showHelpButtons,
 * spawnHelp and terraforming start true; loan and the integer settings start at 0.
 */
using System;

namespace BelnoTor
{
	/// <summary>
	/// The difficulty settings a game is started with; multipliers default to 1.
	/// </summary>
	[Serializable]
	public class DifficultyParameters
	{
		public float dispatch = 1f;
		public float eventChanceModifier = 1f;
		public int eventDifficulty;
		public bool infiniteResources;
		public float loan;
		public float pollutionFalloff = 1f;
		public float pollutionIntensity = 1f;
		public float prices = 1f;
		public int resourceDifficultyIndex;
		public float scoreModifier = 1f;
		public bool showHelpButtons = true;
		public bool spawnHelp = true;
		public bool terraforming = true;
		public bool traffic;
		public float upkeep = 1f;
		public bool easyChains;
		public bool infiniteMoney;
		public bool grantAllPermits;
	}
}
