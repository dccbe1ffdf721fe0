using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A visual theme: named UI colours and replacement visualizations for game objects.
	/// </summary>
	public class Theme : ScriptableObject
	{
		[Serializable]
		public class UIColorVariation
		{
			public Color active;
			public Color normal;
		}

		[Serializable]
		public class UIColorProvider
		{
			public string key;
			public UIColorVariation variation = new UIColorVariation();

			public UIColorVariation GetVariation()
			{
				return variation;
			}
		}

		[Serializable]
		public class VisualizationProvider
		{
			public UnityEngine.Object target;
			public List<GameObject> visualizations = new List<GameObject>();

			/// <summary>
			/// Appends the visualizations to preAlloc, or to a new list when it is null.
			/// </summary>
			public List<GameObject> GetAllVisualizations(List<GameObject> preAlloc)
			{
				List<GameObject> result = preAlloc ?? new List<GameObject>();
				result.AddRange(visualizations);
				return result;
			}
		}

		public List<UIColorProvider> uiColors = new List<UIColorProvider>();
		public List<VisualizationProvider> visualizationProviders = new List<VisualizationProvider>();

		/// <summary>
		/// Null when the theme has no colours under that key.
		/// </summary>
		public UIColorProvider GetUIColorProvider(string key)
		{
			return uiColors.Find(provider => provider.key == key);
		}

		/// <summary>
		/// Null when the theme does not replace the object's visualizations.
		/// </summary>
		public VisualizationProvider GetVisualizationProvider(UnityEngine.Object target)
		{
			return visualizationProviders.Find(provider => provider.target == target);
		}
	}
}
