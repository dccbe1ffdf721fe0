/*
 * Help trigger on RequestZeroServedEvent. humanOnly limits it to requests owned by the local
 * player, and the product name is passed to the help text as the product argument.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Request Zero Served")]
	public class RequestZeroServedCondition : HelpCondition<RequestZeroServedEvent>
	{
		protected override bool Handle(RequestZeroServedEvent e, IDictionary<string, object> arguments)
		{
			if (humanOnly && e.owner != Player.localPlayer)
			{
				return false;
			}
			arguments.Add("product", e.productDefinition.productName);
			return true;
		}

		public bool humanOnly;
	}
}
