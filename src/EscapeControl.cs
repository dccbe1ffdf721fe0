/*
 * Keeps Escape handlers in a list that is re-sorted on every registration, and polls the key each
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// On Escape, asks the registered handlers, highest priority first, until one handles it.
	/// </summary>
	public class EscapeControl : ManagerBehaviour<EscapeControl>
	{
		private readonly List<KeyValuePair<int, Func<bool>>> _handlers = new List<KeyValuePair<int, Func<bool>>>();

		public void RegisterHandler(Func<bool> handler, int priority)
		{
			this._handlers.Add(new KeyValuePair<int, Func<bool>>(priority, handler));
			// List.Sort is not stable, so handlers of equal priority have no guaranteed order
			// among themselves.
			this._handlers.Sort((KeyValuePair<int, Func<bool>> a, KeyValuePair<int, Func<bool>> b) => b.Key.CompareTo(a.Key));
		}

		private void Update()
		{
			if (!Input.GetKeyDown(KeyCode.Escape))
			{
				return;
			}
			// Looping over a copy lets a handler register another handler without breaking the
			// loop; the new one takes part from the next press.
			foreach (KeyValuePair<int, Func<bool>> entry in this._handlers.ToArray())
			{
				if (entry.Value())
				{
					return;
				}
			}
		}
	}
}
