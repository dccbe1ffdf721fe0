using System.Collections.Generic;

namespace BelnoTor
{
	public partial class World
	{
		/// <summary>
		/// For a loaded savegame: applies the updaters' changes to the loaded world, then finishes
		/// as for a new world.
		/// </summary>
		public IEnumerator<WorldLoadState> FinishInitialization(SavegameUpdaterSystem savegameUpdater)
		{
			savegameUpdater.UpdateLoadedWorld(this);
			return FinishInitialization();
		}

		partial void DispatchWorldReadyEvent()
		{
			if (ManagerBehaviour<EventDispatcher>.instance)
			{
				ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new WorldReadyEvent(isLoadedFromSavegame));
			}
		}
	}
}
