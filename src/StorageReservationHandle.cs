/*
 * A value type naming a pooled StorageReservation by index and version. It holds no reference, so
 * every property looks the entity up through the AdvancedPooledEntityManager instance on each use.
 * Only isValidHandle, OnReturn and ToString tolerate a reservation that no longer resolves; the
 * other members expect a valid handle.
 */
using System;

namespace BelnoTor
{
	/// <summary>
	/// Handle to a pooled StorageReservation; it is valid until the reservation goes back to the
	/// pool, which tells onReleased.
	/// </summary>
	public struct StorageReservationHandle : IPooledEntityHandle<StorageReservationHandle>, IEquatable<StorageReservationHandle>
	{
		public static readonly StorageReservationHandle EMPTY = default(StorageReservationHandle);

		private readonly int _index;
		private readonly int _version;

		private StorageReservationHandle(int index, int version)
		{
			_index = index;
			_version = version;
		}

		public int index => _index;

		public int version => _version;

		private static AdvancedPooledEntityManager<StorageReservationHandle, StorageReservation> pool => ManagerBehaviour<AdvancedPooledEntityManager<StorageReservationHandle, StorageReservation>>.instance;

		/// <summary>
		/// The pool is tested with Unity's bool conversion, so with no manager instance the
		/// reservation is null.
		/// </summary>
		private StorageReservation reservation => pool ? pool.GetEntity(this) : null;

		public bool isValidHandle => reservation != null;

		public int amount => reservation.amount;

		public ProductDefinition definition => reservation.definition;

		public StorageReservationType type => reservation.type;

		public IActor reserver => reservation.reserver;

		public bool wasHandled
		{
			get { return reservation.wasHandled; }
			set { reservation.wasHandled = value; }
		}

		public event Action<StorageReservationHandle> onReleased
		{
			add { reservation.onReleased += value; }
			remove { reservation.onReleased -= value; }
		}

		/// <summary>
		/// Fills the reservation; the storage is told when it is released.
		/// </summary>
		public void Initialize(int amount, ProductDefinition definition, ProductSpecificProductStorage storage, StorageReservationType type, IActor reserver)
		{
			StorageReservation entity = reservation;
			entity.amount = amount;
			entity.definition = definition;
			entity.storage = storage;
			entity.type = type;
			entity.reserver = reserver;
			// Reset because the pooled entity may still hold the flag from an earlier use.
			entity.wasHandled = false;
			entity.onReleased += storage.ReleaseReservation;
		}

		public StorageReservationHandle Create(int index, int version)
		{
			return new StorageReservationHandle(index, version);
		}

		public void OnReturn()
		{
			// Raises onReleased with this handle, which reaches the storage subscribed in
			// Initialize; nothing happens if the handle no longer resolves.
			reservation?.onReleased?.Invoke(this);
		}

		public bool Equals(StorageReservationHandle other)
		{
			return _index == other._index && _version == other._version;
		}

		public override bool Equals(object obj)
		{
			return obj is StorageReservationHandle other && Equals(other);
		}

		public override int GetHashCode()
		{
			// The index is scaled by 397 before the XOR, e.g. index 2 with version 5 gives 794 ^ 5
			// = 799.
			return _index * 397 ^ _version;
		}

		public override string ToString()
		{
			StorageReservation entity = reservation;
			return entity == null ? $"reservation {_index}.{_version} (released)" : $"reservation {_index}.{_version}: {entity.type} {entity.amount} {entity.definition?.name}";
		}
	}
}
