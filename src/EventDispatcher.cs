using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Delivers game events by type: an event reaches the receivers registered for exactly its
	/// type argument. Each receiver holds at most one handler per event type.
	/// </summary>
	public class EventDispatcher : ManagerBehaviour<EventDispatcher>
	{
		private readonly Dictionary<Type, Dictionary<object, Delegate>> _receivers = new Dictionary<Type, Dictionary<object, Delegate>>();

		public void AddReceiver<T>(object receiver, Action<T> handler)
		{
			Dictionary<object, Delegate> handlers;
			if (!_receivers.TryGetValue(typeof(T), out handlers))
			{
				handlers = new Dictionary<object, Delegate>();
				_receivers.Add(typeof(T), handlers);
			}

			handlers[receiver] = handler;
		}

		public void RemoveReceiver<T>(object receiver)
		{
			Dictionary<object, Delegate> handlers;
			if (_receivers.TryGetValue(typeof(T), out handlers))
			{
				handlers.Remove(receiver);
			}
		}

		public void DispatchEvent<T>(T obj)
		{
			Dictionary<object, Delegate> handlers;
			if (!_receivers.TryGetValue(typeof(T), out handlers) || handlers.Count == 0)
			{
				return;
			}

			// A copy, so handlers may add or remove receivers while the event is delivered.
			var list = ListPool<Delegate>.Get(handlers.Values);
			foreach (Delegate handler in list)
			{
				((Action<T>) handler)(obj);
			}
			ListPool<Delegate>.Return(list);
		}
	}
}
