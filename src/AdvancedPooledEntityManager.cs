using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Keeps entities in slots that are reused; a handle stays valid until its entity is returned,
	/// as returning moves the slot to a new version.
	/// </summary>
	public class AdvancedPooledEntityManager<THandle, TEntity> : ManagerBehaviour<AdvancedPooledEntityManager<THandle, TEntity>>
		where THandle : struct, IPooledEntityHandle<THandle>
		where TEntity : class, new()
	{
		private readonly List<TEntity> _entities = new List<TEntity>();
		private readonly List<int> _versions = new List<int>();
		private readonly Stack<int> _free = new Stack<int>();

		/// <summary>
		/// A handle to a fresh entity.
		/// </summary>
		public THandle GetHandle()
		{
			int index;
			if (_free.Count > 0)
			{
				index = _free.Pop();
			}
			else
			{
				index = _entities.Count;
				_entities.Add(new TEntity());
				// Versions start at 1, so a default handle is never valid.
				_versions.Add(1);
			}

			return default(THandle).Create(index, _versions[index]);
		}

		public bool IsValid(THandle handle)
		{
			return handle.index >= 0 && handle.index < _versions.Count && _versions[handle.index] == handle.version;
		}

		/// <summary>
		/// The handle's entity, or null when the handle is no longer valid.
		/// </summary>
		public TEntity GetEntity(THandle handle)
		{
			return IsValid(handle) ? _entities[handle.index] : null;
		}

		/// <summary>
		/// Gives the handle's entity back to the pool; the handle and every copy of it become
		/// invalid.
		/// </summary>
		public void ReturnEntity(THandle handle)
		{
			if (!IsValid(handle))
			{
				return;
			}

			handle.OnReturn();
			_versions[handle.index]++;
			_entities[handle.index] = new TEntity();
			_free.Push(handle.index);
		}
	}
}
