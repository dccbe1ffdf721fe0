using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One technology of the tech tree; it can sit in several trees and needs its required unlocks
	/// first.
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
		public List<TechTreePlacement> trees = new List<TechTreePlacement>();

		[GameDataObjectProperty(typeof(TechTreeUnlock))]
		public List<TechTreeUnlock> requiredUnlocks = new List<TechTreeUnlock>();
	}
}
