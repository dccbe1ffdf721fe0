/*
 * Default English strings for shared UI texts, world generation messages, terrain labels and time
 * units. The strings are grouped into serializable nested classes held by one ScriptableObject
 * asset.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Texts shared by several screens and by world generation messages.
	/// </summary>
	public class GeneralLocalizations : ScriptableObject
	{
		[Serializable]
		public class UI
		{
			public string ok = "OK";
			public string cancel = "Cancel";
			public string warning = "Warning";
			public string none = "None";
			public string couldNotStartGame = "Could not start the game";
			public string invalidHeightmap = "The heightmap could not be read.";
		}

		[Serializable]
		public class WorldGen
		{
			public string noRegionsFound = "No place for a region was found on this map.";
		}

		[Serializable]
		public class Terrain
		{
			public string all = "All";
			public string ground = "Ground";
			public string water = "Water";
		}

		[Serializable]
		public class Time
		{
			/// <summary>
			/// Singular and plural forms are separate fields. Choosing between them is left to the
			/// caller.
			/// </summary>
			public string year = "year";
			public string years = "years";
			public string month = "month";
			public string months = "months";
			public string day = "day";
			public string days = "days";
		}

		/// <summary>
		/// Each group is created inline, so the fields are non-null even before Unity fills the
		/// asset from data.
		/// </summary>
		public UI ui = new UI();
		public WorldGen worldGen = new WorldGen();
		public Terrain terrain = new Terrain();
		public Time time = new Time();
	}
}
