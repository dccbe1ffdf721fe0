using System;

namespace BelnoTor
{
	/// <summary>
	/// What a savegame list shows of a savegame without loading it: its name, the build that wrote
	/// it, when, and the world it holds.
	/// </summary>
	public class SavegameHeader
	{
		public string name;
		public string build;
		public DateTime savedAt;
		public string worldName;

		public static SavegameHeader Create(string name)
		{
			World world = ManagerBehaviour<World>.instance;
			return new SavegameHeader
			{
				name = name,
				build = GameVersion.Get().buildWithAppendedText,
				savedAt = DateTime.Now,
				worldName = world ? world.worldName : null
			};
		}
	}
}
