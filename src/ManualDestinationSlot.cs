using System;

namespace BelnoTor
{
	/// <summary>
	/// One hand-set delivery: where a building sends which product.
	/// </summary>
	[Serializable]
	public class ManualDestinationSlot
	{
		public ManualDestinationManager destinationManager;
		public BuildingLogistics destination;
		public ProductDefinition product;

		/// <summary>
		/// Stock of the product the source keeps for itself before it ships any.
		/// </summary>
		public int minStoredAtSource;

		/// <summary>
		/// Most of the product the destination is sent to hold; zero puts no limit.
		/// </summary>
		public int maxAcceptedAtDestination;

		/// <summary>
		/// A paused slot ships nothing.
		/// </summary>
		public bool paused;

		/// <summary>
		/// The sending building.
		/// </summary>
		public BuildingLogistics origin => destinationManager != null ? destinationManager.logistics : null;

		public bool hasValidDestinationAndProduct => destination && product;

		/// <summary>
		/// Empties the slot; with clearProduct the product goes too, else only the destination.
		/// </summary>
		public void Clear(bool clearProduct = false)
		{
			destination = null;
			if (clearProduct)
			{
				product = null;
			}
		}
	}
}
