using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The model of a resource node, hidden while a building stands on the node.
	/// </summary>
	public class ResourceNodeVisuals : MonoBehaviour, IDemolishableRenderer
	{
		public GameObject visualizationPrefab;

		/// <summary>
		/// Set when the model is batched with the terrain, so the visuals highlight it themselves.
		/// </summary>
		public bool staticlyBatchResource;

		/// <summary>
		/// When set, the model is one of the visualization group of this category for the node's
		/// prefab, picked by the tile.
		/// </summary>
		public VariationCategory visualizationsCategory;

		public GameObject visualization { get; private set; }

		public virtual void Initialize(ResourceNode node, int tile)
		{
			GameObject prefab = this.GetVisualizationPrefab(node, tile);
			if (prefab != null && this.visualization == null)
			{
				this.visualization = Object.Instantiate<GameObject>(prefab, node.transform);
			}
		}

		/// <summary>
		/// The group of the category for the node's prefab, a fallback group only when no other
		/// one fits; the own prefab without a category or a group.
		/// </summary>
		private GameObject GetVisualizationPrefab(ResourceNode node, int tile)
		{
			if (this.visualizationsCategory == null)
			{
				return this.visualizationPrefab;
			}

			VisualizationGroup found = null;
			foreach (Object asset in GameData.instance.GetAssetsRO(typeof(VisualizationGroup)))
			{
				var group = (VisualizationGroup) asset;
				bool forNode = node.prefab != null && (group.target == node.prefab || group.target == node.prefab.gameObject);
				if (group.category == this.visualizationsCategory && forNode && group.visualizations.Count > 0 && (found == null || found.fallback))
				{
					found = group;
				}
			}

			return found != null ? found.visualizations[tile % found.visualizations.Count] : this.visualizationPrefab;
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

		/// <summary>
		/// A batched model is highlighted through a demolish renderer on the model itself.
		/// </summary>
		public void OnEnableHighlight()
		{
			this.GetModelRenderer()?.OnEnableHighlight();
		}

		public void OnDisableHighlight()
		{
			this.GetModelRenderer()?.OnDisableHighlight();
		}

		public void UpdateHighlightRenderer()
		{
			this.GetModelRenderer()?.UpdateHighlightRenderer();
		}

		private StandardDemolishableRenderer GetModelRenderer()
		{
			return this.visualization != null ? this.visualization.GetOrAddComponent<StandardDemolishableRenderer>() : null;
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
