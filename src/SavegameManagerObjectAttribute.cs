using System;

namespace BelnoTor
{
	/// <summary>
	/// Marks a scene manager whose [SavegameSerialized] fields the savegame stores.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SavegameManagerObjectAttribute : Attribute
	{
		/// <summary>
		/// The manager's place in the order in which managers are saved and loaded; lower first.
		/// </summary>
		public int queue { get; set; }
	}
}
