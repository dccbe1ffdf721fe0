using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Dispatched when a construction bar command opened a building menu, with a copy of the
	/// menu's entries.
	/// </summary>
	public struct BuildMenuOpenEvent
	{
		public readonly ConstructionBarCommand command;

		public readonly List<BuildingConstructionBarMenuEntryViewModel> entries;

		public BuildMenuOpenEvent(ConstructionBarCommand command, List<BuildingConstructionBarMenuEntryViewModel> entries)
		{
			this.command = command;
			this.entries = new List<BuildingConstructionBarMenuEntryViewModel>(entries);
		}
	}
}
