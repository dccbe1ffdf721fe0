using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One tile of a building's footprint: its offset from the building's tile while facing South,
	/// and the tags that placement restrictions look for.
	/// </summary>
	[Serializable]
	public class BuildingTopologyEntry
	{
		public Vector2Int offset;

		public string[] tags = new string[0];
	}
}
