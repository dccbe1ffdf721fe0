using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The building's visible model, a child object, with other models that can replace it.
	/// </summary>
	public class BuildingVisuals : BuildingBehaviour
	{
		public GameObject visualization;

		public GameObject[] replacementVisualizations = new GameObject[0];

		public override bool removeOnPreview
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// A preview gets its own copy of the prefab's model.
		/// </summary>
		public override void InitializeAsPreview(GameObject prefab, Material replaceMaterial = null)
		{
			BuildingVisuals prefabVisuals = prefab.GetComponent<BuildingVisuals>();
			if (prefabVisuals == null || prefabVisuals.visualization == null)
			{
				this.visualization = null;
				return;
			}
			this.visualization = Object.Instantiate<GameObject>(prefabVisuals.visualization, base.transform);
			this.visualization.transform.localPosition = prefabVisuals.visualization.transform.localPosition;
			this.visualization.transform.localRotation = prefabVisuals.visualization.transform.localRotation;
		}

		/// <summary>
		/// The prefab's replacement model at index, or its own model when there is none there.
		/// </summary>
		public GameObject GetReplacementVisualization(Building prefab, int index)
		{
			BuildingVisuals prefabVisuals = prefab.GetComponent<BuildingVisuals>();
			if (index >= 0 && index < prefabVisuals.replacementVisualizations.Length && prefabVisuals.replacementVisualizations[index] != null)
			{
				return prefabVisuals.replacementVisualizations[index];
			}
			return prefabVisuals.visualization;
		}

		/// <summary>
		/// Swaps the model for the one the headquarters' chosen appearance names, if any.
		/// </summary>
		public void RebuildVisualization()
		{
			Headquarters hq = base.GetComponent<Headquarters>();
			int index = (hq != null && hq.visualsType != null) ? hq.visualsType.visualizationIndex : -1;
			GameObject source = this.GetReplacementVisualization(base.building.prefab, index);
			if (source == null)
			{
				return;
			}
			if (this.visualization != null)
			{
				Object.Destroy(this.visualization);
			}
			this.visualization = Object.Instantiate<GameObject>(source, base.transform);
		}
	}
}
