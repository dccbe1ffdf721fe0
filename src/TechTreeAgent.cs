/*
 * Holds an actor's saved list of tech tree unlocks and answers whether unlocks, recipes and
 * buildings are available. While the TechTreeManager reports the tree disabled, every unlock
 * counts as owned. UnlockChain adds unlocks depth first after their prerequisites and raises
 * onUnlocked once per new unlock. The lazily made TechTreeResearch is advanced at each TimeManager
 * day end.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// What an actor has unlocked in the tech tree. Without the tech tree everything counts as
	/// unlocked.
	/// </summary>
	[SavegameEntityComponent]
	public class TechTreeAgent : ActorComponent, ITechTreeAgent
	{
		[SavegameSerialized(isGameDataEntity = true)]
		private List<TechTreeUnlock> _unlocked = new List<TechTreeUnlock>();

		private TechTreeResearch _research;

		public event Action<TechTreeUnlock> onUnlocked;

		public TechTreeResearch research => _research ?? (_research = new TechTreeResearch(this, actor));

		private void Start()
		{
			ManagerBehaviour<TimeManager>.instance.onDayEnd += research.OnDayEnd;
		}

		private void OnDestroy()
		{
			// Unsubscribes only while a TimeManager instance still exists.
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= research.OnDayEnd;
			}
		}

		public bool IsUnlocked(TechTreeUnlock unlock)
		{
			return !ManagerBehaviour<TechTreeManager>.instance.isEnabled || _unlocked.Contains(unlock);
		}

		/// <summary>
		/// A recipe no technology unlocks is always usable; else any of its unlocks will do.
		/// </summary>
		public bool IsRecipeUnlocked(Recipe recipe)
		{
			ReadOnlyList<TechTreeRecipeUnlock> unlocks = ManagerBehaviour<TechTreeManager>.instance.GetUnlocksForRecipe(recipe);
			if (unlocks.count == 0)
			{
				return true;
			}

			foreach (TechTreeRecipeUnlock unlock in unlocks)
			{
				if (IsUnlocked(unlock))
				{
					return true;
				}
			}

			return false;
		}

		public bool IsBuildingUnlocked(Building building)
		{
			TechTreeBuildingUnlock unlock = ManagerBehaviour<TechTreeManager>.instance.GetUnlockForBuilding(building);
			return unlock == null || IsUnlocked(unlock);
		}

		public void UnlockChain(TechTreeUnlock unlock)
		{
			// Skipping owned unlocks stops repeats on shared prerequisites: A needing B and C,
			// which both need D, adds D, B, C, A in that order.
			if (unlock == null || _unlocked.Contains(unlock))
			{
				return;
			}

			foreach (TechTreeUnlock requiredUnlock in unlock.requiredUnlocks)
			{
				UnlockChain(requiredUnlock);
			}

			_unlocked.Add(unlock);
			onUnlocked?.Invoke(unlock);
		}

		public void UnlockSpendingPoints(TechTreeUnlock unlock)
		{
			research.CompleteResearch(unlock);
		}

		public List<TechTreeUnlock> GetUnlocked()
		{
			// A pooled copy, so changing it leaves _unlocked as it is.
			List<TechTreeUnlock> unlocked = ListPool<TechTreeUnlock>.Get();
			unlocked.AddRange(_unlocked);
			return unlocked;
		}

		public double GetBuildingCost(Building building)
		{
			return building.baseCost;
		}
	}
}
