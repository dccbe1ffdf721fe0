using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A component of the owner's GameObject, looked up on the first Get that finds it and kept
	/// until Clear.
	/// </summary>
	public struct LazyComponentRef<T>
	{
		private T _value;
		private bool _resolved;

		public T Get(Component owner)
		{
			if (!_resolved)
			{
				_value = owner.GetComponent<T>();
				_resolved = _value is Object unityObject ? unityObject : _value != null;
			}

			return _value;
		}

		public void Clear()
		{
			_value = default(T);
			_resolved = false;
		}
	}
}
