using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Destinations the player set by hand for the building's deliveries, one per slot.
	/// </summary>
	public class ManualDestinationManager : BuildingBehaviour
	{
		public List<ManualDestinationSlot> slots = new List<ManualDestinationSlot>();

		public bool HasSlot(ProductDefinition product, BuildingLogistics destination)
		{
			ManualDestinationSlot slot;
			return TryGetSlot(product, destination, out slot);
		}

		public bool TryGetSlot(ProductDefinition product, BuildingLogistics destination, out ManualDestinationSlot slot)
		{
			foreach (ManualDestinationSlot candidate in slots)
			{
				if (candidate.product == product && candidate.destination == destination)
				{
					slot = candidate;
					return true;
				}
			}
			slot = null;
			return false;
		}

		/// <summary>
		/// The first slot that has no destination, or null when every slot has one.
		/// </summary>
		public ManualDestinationSlot GetSlotWithoutDestination()
		{
			foreach (ManualDestinationSlot slot in slots)
			{
				if (slot.destination == null)
				{
					return slot;
				}
			}
			return null;
		}

		/// <summary>
		/// The first slot that has no destination, or a new slot when every slot has one.
		/// </summary>
		public ManualDestinationSlot GetOrAddSlotWithoutDestination()
		{
			ManualDestinationSlot slot = GetSlotWithoutDestination();
			if (slot != null)
			{
				return slot;
			}
			var added = new ManualDestinationSlot { destinationManager = this };
			slots.Add(added);
			return added;
		}

		/// <summary>
		/// Removes the slot at the index; the slots after it move down by one.
		/// </summary>
		public void ClearSlot(int index)
		{
			slots[index].Clear(true);
			slots.RemoveAt(index);
		}
	}
}
