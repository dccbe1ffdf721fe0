using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The visualizations to choose from for a target asset in a variation category under the
	/// given themes; a fallback group serves when no other one fits.
	/// </summary>
	public class VisualizationGroup : ScriptableObject
	{
		public bool fallback;
		public Object target;
		public VariationCategory category;
		public List<Theme> themes = new List<Theme>();
		public List<GameObject> visualizations = new List<GameObject>();
	}
}
