// Stands in for Steamworks.NET's SteamAPI: starting the client and handing out finished call results.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>
	/// The client here is <see cref="LocalSteam"/>: Init succeeds once its workshop folder can be made. Each
	/// asynchronous call finishes at once, and its result waits until a <see cref="CallResult{T}"/> is set on
	/// it and RunCallbacks runs on the thread that should handle it.
	/// </summary>
	public static class SteamAPI
	{
		private static readonly object gate = new object();
		private static readonly List<KeyValuePair<ulong, object>> finished = new List<KeyValuePair<ulong, object>>();
		private static ulong lastCall;

		public static bool isInitialized { get; private set; }

		public static bool Init()
		{
			try
			{
				LocalSteam.EnsureWorkshopFolder();
				isInitialized = true;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
				isInitialized = false;
			}
			return isInitialized;
		}

		public static void Shutdown()
		{
			isInitialized = false;
		}

		/// <summary>Delivers each finished result whose CallResult is set.</summary>
		public static void RunCallbacks()
		{
			List<KeyValuePair<ulong, object>> ready = new List<KeyValuePair<ulong, object>>();
			lock (gate)
			{
				foreach (KeyValuePair<ulong, object> pair in finished)
				{
					if (CallResultRegistry.IsWaitedFor(pair.Key))
						ready.Add(pair);
				}
				foreach (KeyValuePair<ulong, object> pair in ready)
					finished.Remove(pair);
			}
			foreach (KeyValuePair<ulong, object> pair in ready)
				CallResultRegistry.Deliver(pair.Key, pair.Value);
		}

		/// <summary>Records the result of a call that just finished and returns the call's handle.</summary>
		internal static SteamAPICall_t Finish(object result)
		{
			lock (gate)
			{
				SteamAPICall_t call = new SteamAPICall_t(++lastCall);
				finished.Add(new KeyValuePair<ulong, object>(call.m_SteamAPICall, result));
				return call;
			}
		}
	}
}
