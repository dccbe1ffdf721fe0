using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A party of the game that owns things: a player, the state or a settlement.
	/// </summary>
	public partial interface IActor
	{
		int id { get; }

		string actorName { get; }

		Color color { get; }

		/// <summary>
		/// The actor's component of the given type, or null.
		/// </summary>
		T Get<T>();
	}
}
