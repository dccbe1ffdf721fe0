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
