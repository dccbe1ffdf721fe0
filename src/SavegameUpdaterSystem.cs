using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Brings a savegame of an older version up to date: first its data, then, once it is loaded,
	/// the world built from it.
	/// </summary>
	public class SavegameUpdaterSystem
	{
		/// <summary>
		/// One step of savegame updating, to the given version.
		/// </summary>
		public abstract class Updater
		{
			public abstract int version { get; }

			public abstract void UpdateSavegame(Savegame savegame);

			public abstract void UpdateLoadedWorld(World world);
		}

		private readonly List<Updater> _updaters;
		private readonly List<Updater> _applied = new List<Updater>();

		public SavegameUpdaterSystem(ReflectionBasedSavegameUpdaterLocator locator)
		{
			_updaters = locator.FindUpdaters();
		}

		/// <summary>
		/// Runs, in version order, every updater newer than the savegame and sets its version; a
		/// savegame newer than every updater is of a version this game doesn't know, and refused.
		/// </summary>
		public void UpdateSavegame(Savegame savegame)
		{
			int newest = _updaters.Count > 0 ? _updaters[_updaters.Count - 1].version : 0;
			if (savegame.version > newest)
			{
				throw new System.IO.InvalidDataException("The savegame has version " + savegame.version + ", unknown to this game (newest " + newest + ").");
			}

			_applied.Clear();
			foreach (Updater updater in _updaters)
			{
				if (updater.version > savegame.version)
				{
					updater.UpdateSavegame(savegame);
					savegame.version = updater.version;
					_applied.Add(updater);
				}
			}
		}

		/// <summary>
		/// Lets the updaters that changed the savegame fix up the loaded world.
		/// </summary>
		public void UpdateLoadedWorld(World world)
		{
			foreach (Updater updater in _applied)
			{
				updater.UpdateLoadedWorld(world);
			}
		}
	}
}
