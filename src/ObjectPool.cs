using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Keeps returned objects for reuse; Get makes a new one with the factory when none is free.
	/// Safe to use from several threads.
	/// </summary>
	public class ObjectPool<T> where T : class
	{
		private readonly Stack<T> _free = new Stack<T>();
		private readonly Func<T> _factory;
		private readonly Action<T> _onReturn;

		public ObjectPool(Func<T> factory, Action<T> onReturn = null)
		{
			_factory = factory;
			_onReturn = onReturn;
		}

		public T Get()
		{
			lock (_free)
			{
				if (_free.Count > 0)
				{
					return _free.Pop();
				}
			}

			return _factory();
		}

		public void Return(T obj)
		{
			if (obj == null)
			{
				return;
			}

			_onReturn?.Invoke(obj);
			lock (_free)
			{
				_free.Push(obj);
			}
		}
	}
}
