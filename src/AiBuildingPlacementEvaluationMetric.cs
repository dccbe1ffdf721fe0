using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A measure an AI building placement evaluator weighs sites or paths by; known by its asset
	/// name.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/AI/Building Placement Evaluation Metric")]
	public class AiBuildingPlacementEvaluationMetric : ScriptableObject
	{
	}
}
