/*
 * Scenario ID option whose default is a new random GUID string on every call.
 */
using UnityEngine;
using System;

namespace BelnoTor
{
	[CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Scenario/ID")]
	public class ScenarioOptionId : NewGameOptionString
	{
		public override string GetDefaultValue()
		{
			return System.Guid.NewGuid().ToString();
		}
	}
}
