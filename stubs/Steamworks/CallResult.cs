// Stands in for Steamworks.NET's CallResult and Callback: handlers for asynchronous results.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>Receives the result of one call once SteamAPI.RunCallbacks hands it out.</summary>
	public sealed class CallResult<T> : ICallResult
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		private APIDispatchDelegate func;
		private SteamAPICall_t call = SteamAPICall_t.Invalid;

		public CallResult(APIDispatchDelegate func = null)
		{
			this.func = func;
		}

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T>(func);
		}

		/// <summary>Waits for the given call; a call waited for before is let go.</summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
				this.func = func;
			Cancel();
			call = hAPICall;
			CallResultRegistry.Wait(call.m_SteamAPICall, this);
		}

		public bool IsActive()
		{
			return call.m_SteamAPICall != 0;
		}

		public void Cancel()
		{
			if (call.m_SteamAPICall != 0)
				CallResultRegistry.Forget(call.m_SteamAPICall, this);
			call = SteamAPICall_t.Invalid;
		}

		void ICallResult.Deliver(object result)
		{
			call = SteamAPICall_t.Invalid;
			func?.Invoke((T)result, false);
		}
	}

	/// <summary>Receives every result of its type that SteamAPI.RunCallbacks hands out, until unregistered.</summary>
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		private readonly DispatchDelegate func;

		private Callback(DispatchDelegate func)
		{
			this.func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T>(func);
			CallbackRegistry.Add(typeof(T), callback.Dispatch);
			return callback;
		}

		public void Unregister()
		{
			CallbackRegistry.Remove(typeof(T), Dispatch);
		}

		private void Dispatch(object result)
		{
			func((T)result);
		}
	}

	internal interface ICallResult
	{
		void Deliver(object result);
	}

	internal static class CallResultRegistry
	{
		private static readonly Dictionary<ulong, ICallResult> waiting = new Dictionary<ulong, ICallResult>();

		internal static void Wait(ulong call, ICallResult handler)
		{
			lock (waiting)
				waiting[call] = handler;
		}

		internal static void Forget(ulong call, ICallResult handler)
		{
			lock (waiting)
			{
				if (waiting.TryGetValue(call, out ICallResult current) && current == handler)
					waiting.Remove(call);
			}
		}

		internal static bool IsWaitedFor(ulong call)
		{
			lock (waiting)
				return waiting.ContainsKey(call);
		}

		internal static void Deliver(ulong call, object result)
		{
			ICallResult handler;
			lock (waiting)
			{
				if (!waiting.TryGetValue(call, out handler))
					return;
				waiting.Remove(call);
			}
			handler.Deliver(result);
		}

		internal static void Clear()
		{
			lock (waiting)
				waiting.Clear();
		}
	}

	internal static class CallbackRegistry
	{
		private static readonly Dictionary<Type, List<Action<object>>> listeners = new Dictionary<Type, List<Action<object>>>();

		internal static void Add(Type type, Action<object> listener)
		{
			lock (listeners)
			{
				if (!listeners.TryGetValue(type, out List<Action<object>> list))
					listeners[type] = list = new List<Action<object>>();
				list.Add(listener);
			}
		}

		internal static void Remove(Type type, Action<object> listener)
		{
			lock (listeners)
			{
				if (listeners.TryGetValue(type, out List<Action<object>> list))
					list.Remove(listener);
			}
		}

		internal static void Post(object result)
		{
			Action<object>[] targets;
			lock (listeners)
			{
				if (!listeners.TryGetValue(result.GetType(), out List<Action<object>> list))
					return;
				targets = list.ToArray();
			}
			foreach (Action<object> target in targets)
				target(result);
		}

		internal static void Clear()
		{
			lock (listeners)
				listeners.Clear();
		}
	}
}
