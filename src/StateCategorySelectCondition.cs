/*
 * Help trigger on selecting a product category. An unset category accepts any selection; otherwise
 * the selected category must fall within the configured one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Help Condition", menuName = "Rise of Industry/Help/Conditions/State Category Select")]
	public class StateCategorySelectCondition : HelpCondition<StateCategorySelectEvent>
	{
		protected override bool Handle(StateCategorySelectEvent e, IDictionary<string, object> arguments)
		{
			if (category && !e.category.IsInCategory(category))
			{
				return false;
			}
			return true;
		}

		[GameDataObjectProperty(typeof(DataCategory), "productCategories")]
		public DataCategory category;
	}
}
