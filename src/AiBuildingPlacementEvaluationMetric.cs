using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A measure an AI building placement evaluator weighs sites or paths by; known by its asset
	/// name.
	/// </summary>
	public class AiBuildingPlacementEvaluationMetric : ScriptableObject
	{
	}
}
