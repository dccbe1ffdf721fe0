using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks an asset of the game data that the savegame stores as a reference, not as a copy.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SavegameGameDataObjectAttribute : Attribute
	{
		/// <summary>
		/// The game data list the asset belongs to; the savegame refers to the asset by it.
		/// </summary>
		public string gameDataType { get; set; }
	}
}
