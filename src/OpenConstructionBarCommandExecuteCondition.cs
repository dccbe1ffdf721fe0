/*
 * Help trigger when a construction bar command runs. A null or empty commands array accepts every
 * command; otherwise the executed command must be in the array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/Construction Bar Command Execute")]
	public class OpenConstructionBarCommandExecuteCondition : HelpCondition<ConstructionBarCommandExecuteEvent>
	{
		protected override bool Handle(ConstructionBarCommandExecuteEvent e, IDictionary<string, object> arguments)
		{
			// Contains here is LINQ's Enumerable.Contains, which uses default equality.
			if (commands != null && commands.Length != 0 && !commands.Contains(e.command))
			{
				return false;
			}
			return true;
		}

		[GameDataObjectProperty(typeof(ConstructionBarCommand))]
		public ConstructionBarCommand[] commands;
	}
}
