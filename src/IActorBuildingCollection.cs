using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The buildings an actor owns, indexed by prefab and by tag.
	/// </summary>
	public interface IActorBuildingCollection : IEnumerable<Building>
	{
		int count { get; }

		List<RecipeUser> recipeUsers { get; }

		List<BuildingPollutionEffect> affectedByPollution { get; }

		event Action<Building> onBuildingAdded;

		event Action<Building> onBuildingRemoved;

		void Add(Building building);

		void Remove(Building building);

		List<Building> Filter(Building prefab);

		List<Building> Filter(BuildingTag tag);

		int Count(Building prefab);

		int Count(BuildingTag tag);

		void EnterReadLock();

		void ExitReadLock();
	}
}
