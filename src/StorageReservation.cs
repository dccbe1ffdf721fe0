using System;

namespace BelnoTor
{
	/// <summary>
	/// Amount of a product a storage keeps for someone to put or pull later; pooled, reached
	/// through a StorageReservationHandle.
	/// </summary>
	public class StorageReservation
	{
		public int amount;

		public ProductDefinition definition;

		public ProductSpecificProductStorage storage;

		public StorageReservationType type;

		public IActor reserver;

		public bool wasHandled;

		public Action<StorageReservationHandle> onReleased;
	}
}
