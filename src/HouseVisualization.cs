/*
 * Picks and spawns a house's visual model from two prefab lists, using the corner list when the
 * base class has marked the building as a corner and that list is not empty, and the central list
 * otherwise. A fresh build draws a random index and keeps it, so a reloaded game can rebuild the
 * same model from the saved index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BelnoTor {
[SavegameEntityComponent]
public class HouseVisualization : UrbanBuildingVisualization {
	public List<GameObject> centralVisualizations;
	public List<GameObject> cornerVisualizations;

	[SavegameSerialized]
	private int _visualizationIndex;

	protected override GameObject GetVisualizationPrefab() {
		var visualizations = GetVisualizations(_corner);
		_visualizationIndex = Random.Range(0, visualizations.Count);
		return visualizations[_visualizationIndex];
	}

	protected override GameObject GetSavegameVisualizationPrefab() {
		var visualizations = GetVisualizations(_corner);
		// A saved index outside the current list is logged and replaced by 0, so loading still
		// yields a model instead of an index exception.
		if (_visualizationIndex < 0 || _visualizationIndex >= visualizations.Count) {
			Debug.LogError($"Invalid visualization index {_visualizationIndex}.");
			_visualizationIndex = 0;
		}
		return visualizations[_visualizationIndex];
	}

	protected override GameObject GetVisualizationRuntimeInstance(GameObject visualizationPrefab) {
		return Instantiate(visualizationPrefab, transform);
	}

	private List<GameObject> GetVisualizations(bool corner) {
		List<GameObject> visualizations;
		// A corner building with no corner variants falls back to the central list; if the list
		// chosen is empty, this throws.
		if (corner && cornerVisualizations.Count > 0) {
			visualizations = cornerVisualizations;
		} else {
			visualizations = centralVisualizations;
		}
		if (visualizations.Count == 0) {
			throw new InvalidOperationException();
		}
		return visualizations;
	}
}
}
