using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The reservations a storage holds.
	/// </summary>
	public class ReservationsSavegameHashset : HashSet<StorageReservationHandle>
	{
	}
}
