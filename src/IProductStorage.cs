namespace BelnoTor
{
	/// <summary>
	/// Storage of products in a building.
	/// </summary>
	public interface IProductStorage
	{
		event StorageEvent onPut;

		/// <summary>
		/// Puts up to amount of the product and returns how much was put.
		/// </summary>
		int Put(ProductDefinition definition, int amount, IActor putter = null);

		/// <summary>
		/// Takes up to amount of the product and returns how much was taken.
		/// </summary>
		int Pull(ProductDefinition definition, int amount, IActor puller = null);

		/// <summary>
		/// Stored amount of the product, or of all products when null, optionally leaving out
		/// reserved puts and pulls.
		/// </summary>
		int Count(ProductDefinition definition, bool ignorePutReservations, bool ignorePullReservations);

		/// <summary>
		/// Room left for the product, or for the fullest product when null.
		/// </summary>
		int FreeSpace(ProductDefinition definition = null, bool ignorePutReservations = false, bool ignorePullReservations = true, IActor reserver = null);

		/// <summary>
		/// Stored amount that is not reserved for pulling.
		/// </summary>
		int Count(ProductDefinition definition = null);

		/// <summary>
		/// Caps how many of the product the storage takes in.
		/// </summary>
		void SetMaxAccepted(ProductDefinition product, int value);

		/// <summary>
		/// Drops every cap set with SetMaxAccepted.
		/// </summary>
		void ClearMaxAccepted();
	}
}
