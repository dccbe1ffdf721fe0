using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A group of bill categories in the money overview.
	/// </summary>
	public class MoneyOverviewCategory : ScriptableObject
	{
		public enum Type
		{
			REOCCURRING,
			ONE_TIME
		}

		public string displayName;
		public Type type;
		public int uiOrder;
		public List<MoneyBillCategory> billCategories = new List<MoneyBillCategory>();
	}
}
