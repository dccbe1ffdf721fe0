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

	/// <summary>A handler for every result of its type; the game only declares one, so it holds nothing.</summary>
	public sealed class Callback<T>
	{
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
	}
}
