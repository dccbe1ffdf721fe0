using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The model of a resource node, hidden while a building stands on the node.
	/// </summary>
	public class ResourceNodeVisuals : MonoBehaviour
	{
		public GameObject visualizationPrefab;

		/// <summary>
		/// Set when the model is batched with the terrain, so the visuals highlight it themselves.
		/// </summary>
		public bool staticlyBatchResource;

		public GameObject visualization { get; private set; }

		public void Initialize(ResourceNode node, int tile)
		{
			if (this.visualizationPrefab != null && this.visualization == null)
			{
				this.visualization = Object.Instantiate<GameObject>(this.visualizationPrefab, node.transform);
			}
		}

		public void BuiltOnTop(Building building)
		{
			if (this.visualization != null)
			{
				this.visualization.SetActive(false);
			}
		}

		public void DemolishedOnTop(Building building)
		{
			if (this.visualization != null)
			{
				this.visualization.SetActive(true);
			}
		}

		public void Clear()
		{
			if (this.visualization != null)
			{
				Object.Destroy(this.visualization);
				this.visualization = null;
			}
		}
	}
}
