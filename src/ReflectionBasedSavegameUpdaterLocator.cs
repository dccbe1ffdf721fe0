using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Finds the savegame updaters of the game assembly: every concrete subclass of
	/// SavegameUpdaterSystem.Updater, ordered by the version it updates to.
	/// </summary>
	public class ReflectionBasedSavegameUpdaterLocator
	{
		public List<SavegameUpdaterSystem.Updater> FindUpdaters()
		{
			var updaters = new List<SavegameUpdaterSystem.Updater>();
			foreach (Type type in typeof(SavegameUpdaterSystem).Assembly.GetTypes())
			{
				if (!type.IsAbstract && typeof(SavegameUpdaterSystem.Updater).IsAssignableFrom(type))
				{
					updaters.Add((SavegameUpdaterSystem.Updater) Activator.CreateInstance(type));
				}
			}

			updaters.Sort((a, b) => a.version.CompareTo(b.version));
			return updaters;
		}
	}
}
