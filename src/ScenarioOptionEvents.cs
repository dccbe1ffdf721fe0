/*
 * Scenario events option asset, pairing event option data with the events list view.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Scenario/Events")]
	public class ScenarioOptionEvents : NewGameOptionExpandable<ScenarioOptionEventData, ScenarioEventsListViewUI>
	{
	}
}
