/*
 * Wraps a group for binding, adding its position among all groups and the column count chosen by
 * the menu layout. index parity drives evenIndex and oddIndex, e.g. index 2 is even.
 */
using System.Collections.Generic;

namespace BelnoTor
{
	public class ConstructionBarMenuEntryGroupViewModel
	{
		public ConstructionBarMenuEntryGroup group { get; set; }

		public string name => group.name;

		public List<IConstructionBarMenuEntry> entries => group.entries;

		public int index { get; set; }

		public bool evenIndex => index % 2 == 0;

		public bool oddIndex => !evenIndex;

		public int layoutMaxColumnCount { get; set; } = 3;
	}
}
