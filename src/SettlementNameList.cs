using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Names handed to new regions and their settlements, in a per-world shuffled order.
	/// </summary>
	public class SettlementNameList : ScriptableObject
	{
		public string displayName;
		public int uiOrder;
		public List<string> names = new List<string>();

		private List<string> _order;
		private int _next;

		/// <summary>
		/// Puts the names in a new order drawn from the world's seeded random, so the same seed
		/// gives the same names; the asset's own list is left as it is.
		/// </summary>
		public void Shuffle()
		{
			_order = new List<string>(names);
			System.Random random = ManagerBehaviour<World>.instance.deterministicRandom;
			for (int i = _order.Count - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				string swap = _order[i];
				_order[i] = _order[j];
				_order[j] = swap;
			}

			_next = 0;
		}

		/// <summary>
		/// The next name; after the last one the names repeat with a number appended.
		/// </summary>
		public string Next()
		{
			if (_order == null)
			{
				_order = new List<string>(names);
				_next = 0;
			}

			if (_order.Count == 0)
			{
				return string.Empty;
			}

			int round = _next / _order.Count;
			string name = _order[_next % _order.Count];
			_next++;
			return round == 0 ? name : $"{name} {round + 1}";
		}
	}
}
