/*
 * Scenario objectives option asset, pairing objective data with the objectives list view.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Scenario/Objective")]
	public class ScenarioOptionObjectives : NewGameOptionExpandable<ScenarioOptionObjectivesData, ScenarioObjectivesListViewUI>
	{
	}
}
