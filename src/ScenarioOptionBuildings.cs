/*
 * Scenario buildings option asset, pairing mask data with the building list view.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Scenario/Buildings")]
	public class ScenarioOptionBuildings : NewGameOptionExpandable<ValueMaskOptionData, ValueMaskListViewUIBuildings>
	{
	}
}
