using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// An actor's progress in the tech tree: what it has unlocked and what buildings cost it.
	/// </summary>
	public interface ITechTreeAgent
	{
		event Action<TechTreeUnlock> onUnlocked;

		TechTreeResearch research { get; }

		bool IsUnlocked(TechTreeUnlock unlock);

		bool IsRecipeUnlocked(Recipe recipe);

		bool IsBuildingUnlocked(Building building);

		/// <summary>
		/// Unlocks the unlock together with every unlock it requires.
		/// </summary>
		void UnlockChain(TechTreeUnlock unlock);

		/// <summary>
		/// Unlocks the unlock at once instead of researching it.
		/// </summary>
		void UnlockSpendingPoints(TechTreeUnlock unlock);

		/// <summary>
		/// A pooled list of all unlocks the actor has; the caller returns it to ListPool.
		/// </summary>
		List<TechTreeUnlock> GetUnlocked();

		double GetBuildingCost(Building building);
	}
}
