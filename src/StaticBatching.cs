using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Combines the static meshes under it into batches when the world enables static batching.
	/// </summary>
	public class StaticBatching : ManagerBehaviour<StaticBatching>
	{
		/// <summary>
		/// Combines again after objects were added or removed.
		/// </summary>
		public void UpdateAllRegions()
		{
			if (ManagerBehaviour<GameParametersManager>.instance.world.enableStaticBatching)
			{
				StaticBatchingUtility.Combine(base.gameObject);
			}
		}
	}
}
