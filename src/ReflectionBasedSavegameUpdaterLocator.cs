using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelnoTor
{
	/// <summary>
	/// Finds the savegame updaters of the game assembly (or of the one given): every concrete
	/// subclass of SavegameUpdaterSystem.Updater, ordered by the version it updates to.
	/// </summary>
	public class ReflectionBasedSavegameUpdaterLocator
	{
		private readonly Assembly _assembly;

		public ReflectionBasedSavegameUpdaterLocator(Assembly assembly = null)
		{
			_assembly = assembly ?? typeof(SavegameUpdaterSystem).Assembly;
		}

		public List<SavegameUpdaterSystem.Updater> FindUpdaters()
		{
			var updaters = new List<SavegameUpdaterSystem.Updater>();
			foreach (Type type in _assembly.GetTypes())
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
