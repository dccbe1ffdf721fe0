using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One technology of the tech tree; it can sit in several trees and needs its required unlocks
	/// first. Researching it costs researchCost and takes researchDays.
	/// </summary>
	[SavegameGameDataObject(gameDataType = "techTreeUnlocks")]
	public class TechTreeUnlock : ScriptableObject
	{
		[Serializable]
		public class TechTreePlacement
		{
			[GameDataObjectProperty(typeof(TechTree))]
			public TechTree tree;
		}

		public int tier;

		/// <summary>
		/// Money paid when the research starts, and the days it then takes.
		/// </summary>
		public double researchCost;
		public int researchDays = 1;
		public List<TechTreePlacement> trees = new List<TechTreePlacement>();

		[GameDataObjectProperty(typeof(TechTreeUnlock))]
		public List<TechTreeUnlock> requiredUnlocks = new List<TechTreeUnlock>();
	}
}
