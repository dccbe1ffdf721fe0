using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Destinations the player set by hand for the building's deliveries, one per slot. At the end
	/// of each day every slot with a product and a destination that is not paused and that a road
	/// joins to the building moves what the
	/// building holds of the product above minStoredAtSource to the destination, as far as the
	/// destination has room and holds less than maxAcceptedAtDestination; the owner is the putter,
	/// so a shop buys it.
	/// </summary>
	public class ManualDestinationManager : BuildingBehaviour
	{
		public List<ManualDestinationSlot> slots = new List<ManualDestinationSlot>();

		private void Start()
		{
			ManagerBehaviour<TimeManager>.instance.onDayEnd += Deliver;
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= Deliver;
			}
		}

		private void Deliver(GameDate today)
		{
			IActor owner = building.buildingOwner;
			foreach (ManualDestinationSlot slot in slots)
			{
				if (!slot.hasValidDestinationAndProduct || slot.paused || storage == null || slot.destination.storage == null
					|| !transport.HasPath(slot.destination, ConnectivityNetworks.Road))
				{
					continue;
				}
				IProductStorage target = slot.destination.storage;
				int room = target.FreeSpace(slot.product);
				if (slot.maxAcceptedAtDestination > 0)
				{
					room = Mathf.Min(room, slot.maxAcceptedAtDestination - target.Count(slot.product));
				}
				int amount = Mathf.Min(storage.Count(slot.product) - slot.minStoredAtSource, room);
				if (amount > 0)
				{
					target.Put(slot.product, storage.Pull(slot.product, amount, owner), owner);
				}
			}
		}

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
