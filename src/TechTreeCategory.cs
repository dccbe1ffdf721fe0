using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Category of the tech tree; unlocks whose category is this one or below it belong to it.
	/// </summary>
	public class TechTreeCategory : DataCategory
	{
		public ThemedSVGAsset icon;

		/// <summary>
		/// How many unlocks of this category the agent has.
		/// </summary>
		public int CountUnlocked(ITechTreeAgent agent)
		{
			int count = 0;
			List<TechTreeUnlock> unlocked = agent.GetUnlocked();
			foreach (TechTreeUnlock unlock in unlocked)
			{
				// An unlock names its category as a game data object does.
				IGameDataObject data = unlock as IGameDataObject;
				if (data != null && data.category != null && data.category.IsInCategory(this))
				{
					count++;
				}
			}
			ListPool<TechTreeUnlock>.Return(unlocked);
			return count;
		}
	}
}
