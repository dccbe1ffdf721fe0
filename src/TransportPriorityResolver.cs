namespace BelnoTor
{
	/// <summary>
	/// Decides which kind of transport moves a product out of the building: a hand-set destination
	/// for the product goes before automatic transport.
	/// </summary>
	public class TransportPriorityResolver : BuildingBehaviour
	{
		public enum TransportType
		{
			AUTO,
			MANUAL
		}

		private LazyComponentRef<ManualDestinationManager> _manualDestinations;

		/// <summary>
		/// Automatic transport of the product is blocked while a running hand-set destination ships
		/// it; hand-set transport is never blocked.
		/// </summary>
		public bool IsTransportBlocked(ProductDefinition product, TransportType type)
		{
			if (type != TransportType.AUTO)
			{
				return false;
			}

			ManualDestinationManager manualDestinations = _manualDestinations.Get(this);
			if (!manualDestinations)
			{
				return false;
			}

			foreach (ManualDestinationSlot slot in manualDestinations.slots)
			{
				if (slot.product == product && slot.destination && !slot.paused)
				{
					return true;
				}
			}

			return false;
		}
	}
}
