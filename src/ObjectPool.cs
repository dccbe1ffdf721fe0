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
		private readonly Action<T> _onGet;

		/// <summary>
		/// onReturn runs on each object given back, onGet on each object handed out.
		/// </summary>
		public ObjectPool(Func<T> factory, Action<T> onReturn = null, Action<T> onGet = null)
		{
			_factory = factory;
			_onReturn = onReturn;
			_onGet = onGet;
		}

		public T Get()
		{
			T obj = null;
			lock (_free)
			{
				if (_free.Count > 0)
				{
					obj = _free.Pop();
				}
			}

			obj = obj ?? _factory();
			_onGet?.Invoke(obj);
			return obj;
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
