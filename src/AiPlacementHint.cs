/*
 * A building behaviour holding one enableMinRadius flag, off by default.
 */
using UnityEngine;

namespace BelnoTor
{
	public class AiPlacementHint : BuildingBehaviour
	{
		public bool enableMinRadius = false;
	}
}
