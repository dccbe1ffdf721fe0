using System;

namespace BelnoTor
{
	/// <summary>
	/// Something that belongs to an actor and can change hands.
	/// </summary>
	public interface IActorOwned
	{
		IActor GetOwner();

		/// <summary>
		/// Raised with the object, the old owner and the new owner.
		/// </summary>
		event Action<IActorOwned, IActor, IActor> onOwnerChanged;
	}
}
