using System;

namespace BelnoTor
{
	/// <summary>
	/// The choices a world is generated with: size, seed, rivals, rules and name lists.
	/// </summary>
	[Serializable]
	public class WorldParameters
	{
		public WGComposition composition;
		public bool enableStaticBatching;
		public DriveLaneSide lane;
		public float regionSize = 1f;

		public int seed;
		public int size;

		public int aiCount;
		public bool assistant;

		public SettlementNameList settlementNames;
		public AiPlayerNameList aiNames;

		public bool regions = true;
		public bool endGame = true;
		public bool techTree = true;
		public bool enableAchievements;

		public int riverCount;

		public Tutorial tutorial;
		public CampaignConfig campaign;

		public bool tutorialEnabled => tutorial;
		public bool campaignEnabled => campaign;
	}
}
