/*
 * Declares a callback type receiving one storage reservation handle.
 */
namespace BelnoTor
{
	public delegate void ReservationEvent(StorageReservationHandle reservation);
}
