using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Storage of products in a building.
	/// </summary>
	public interface IProductStorage : IEnumerable<Product>
	{
		event StorageEvent onPut;

		/// <summary>
		/// Units stored over all products.
		/// </summary>
		int occupiedSlots { get; }

		int freeSlots { get; }

		bool isEmpty { get; }

		/// <summary>
		/// Capacity for the product, or for any product when null.
		/// </summary>
		int GetSlots(ProductDefinition definition = null);

		/// <summary>
		/// Empties the storage of the product, or of every product when null.
		/// </summary>
		void Clear(ProductDefinition product = null);

		/// <summary>
		/// Adds the products in stock to lst and returns it.
		/// </summary>
		List<ProductDefinition> WriteAvailableProducts(List<ProductDefinition> lst);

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
