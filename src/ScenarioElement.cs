/*
 * Abstract base for scenario objectives and constraints, giving category-driven defaults for
 * description, icon and status, and no polling unless overridden.
 */
using SVGImporter;
using UnityEngine;

namespace BelnoTor
{
	public abstract class ScenarioElement : ScriptableObject
	{
		[GameDataObjectProperty(typeof(ScenarioCategory))]
		public ScenarioCategory category;
		
		public abstract int CalculateScore();

		public virtual bool pollingEnabled => false;

		public virtual string GetDescription()
		{
			return category.uiDescriptionFormat;
		}
		
		public virtual SVGAsset GetIcon()
		{
			return category?.svgIcon;
		}
		
		public virtual string GetStatus()
		{
			// Unity's object truth test, so a missing or destroyed category gives an empty status.
			if (!category)
			{
				return "";
			}
			
			return category.uiStatusFormat;
		}
	}
}
