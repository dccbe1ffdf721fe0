using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A named tree of technologies; its unlocks are those placed in it.
	/// </summary>
	[SavegameGameDataObject(gameDataType = "techTrees")]
	public class TechTree : ScriptableObject
	{
		public string techTreeName;

		public List<TechTreeUnlock> unlocks
		{
			get
			{
				var result = new List<TechTreeUnlock>();
				foreach (TechTreeUnlock unlock in GameData.instance.GetAssetsRO(typeof(TechTreeUnlock)))
				{
					foreach (TechTreeUnlock.TechTreePlacement placement in unlock.trees)
					{
						if (placement.tree == this)
						{
							result.Add(unlock);
							break;
						}
					}
				}

				return result;
			}
		}
	}
}
