/*
 * Scenario option description type that adds nothing to WorldOptionDescription's behaviour.
 */
using UnityEngine;

namespace BelnoTor
{
	public class ScenarioOptionDescription : WorldOptionDescription
	{
	}
}
