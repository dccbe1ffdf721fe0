/*
 * A named list of menu entries that raises entryAdded after each AddEntry, so the menu can re-run
 * its layout. Entries added straight to the entries list bypass the event.
 */
using System;
using System.Collections.Generic;

namespace BelnoTor
{
	public class ConstructionBarMenuEntryGroup
	{
		public string name { get; set; }

		public List<IConstructionBarMenuEntry> entries { get; } = new List<IConstructionBarMenuEntry>();

		public event Action<ConstructionBarMenuEntryGroup, IConstructionBarMenuEntry> entryAdded;

		public ConstructionBarMenuEntryGroup(string name = null)
		{
			this.name = name;
		}

		public void AddEntry(IConstructionBarMenuEntry entry)
		{
			entries.Add(entry);
			this.entryAdded?.Invoke(this, entry);
		}
	}
}
