/*
 * Help trigger on world event activation. With worldEventData unassigned, any event passes;
 * otherwise only an activated event whose data is that same asset passes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/World Event Activated")]
	public class WorldEventActivatedCondition : HelpCondition<WorldEventActivatedEvent>
	{
		protected override bool Handle(WorldEventActivatedEvent e, IDictionary<string, object> arguments)
		{
			if (worldEventData && worldEventData != e.activatedEvent.data)
			{
				return false;
			}
			return true;
		}

		[GameDataObjectProperty(typeof(StaticWorldEventData))]
		public StaticWorldEventData worldEventData;
	}
}
