using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A figure a building's analysis logs, e.g. the products a distributor handed out, with its
	/// label in the building panel.
	/// </summary>
	public class AnalysisItemDefinition : ScriptableObject
	{
		public AnalysisItemOverallProcessingType processingType;
		public AnalysisItemType type;
		public string uiLabel;
	}
}
