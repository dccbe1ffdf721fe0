namespace BelnoTor
{
	/// <summary>
	/// The tutorial of the running game, if one is played.
	/// </summary>
	[SavegameManagerObject]
	public class TutorialManager : ManagerBehaviour<TutorialManager>
	{
		[SavegameSerialized]
		public Tutorial tutorial;

		[SavegameSerialized]
		public bool isTutorialActive;

		/// <summary>
		/// How AI players schedule their work while the tutorial runs; none keeps their own.
		/// </summary>
		public AiSchedulingStrategy tutorialSchedulingStrategy;

		/// <summary>
		/// Outside a tutorial every region may be an AI's start; in a tutorial only regions that
		/// nobody holds a permit for.
		/// </summary>
		public bool IsValidAiPlayerRegion(Region region)
		{
			if (!isTutorialActive)
			{
				return true;
			}

			return region && ManagerBehaviour<PermitManager>.instance.GetPermitOwner(region) == null;
		}

		public bool TryGetAiSchedulingStrategyOverride(out AiSchedulingStrategy strategy)
		{
			strategy = isTutorialActive ? tutorialSchedulingStrategy : null;
			return strategy != null;
		}
	}
}
