using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a field that the savegame stores.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class SavegameSerializedAttribute : Attribute
	{
		/// <summary>
		/// The value is an entity or asset of the game data, saved as a reference to it.
		/// </summary>
		public bool isGameDataEntity { get; set; }
	}
}
