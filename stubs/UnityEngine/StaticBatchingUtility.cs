// Stand-in for UnityEngine.StaticBatchingUtility: nothing is drawn; combining marks the root's mesh renderers as batched.
namespace UnityEngine
{
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot)
		{
			foreach (MeshRenderer renderer in staticBatchRoot.GetComponentsInChildren<MeshRenderer>(true))
			{
				renderer.isPartOfStaticBatch = true;
			}
		}
	}
}
