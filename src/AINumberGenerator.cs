using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A choice of how many rival companies a world gets: aiCount on a map referenceMapSize tiles
	/// wide, scaled with the map's area and rounded; at least minCount.
	/// </summary>
	public class AINumberGenerator : ScriptableObject
	{
		public string displayName;
		public int aiCount;
		public int minCount;
		public int referenceMapSize = 256;

		public int GetAICount(int mapSize)
		{
			float area = (float)mapSize * mapSize / ((float)referenceMapSize * referenceMapSize);
			return Mathf.Max(minCount, Mathf.RoundToInt(aiCount * area));
		}
	}
}
