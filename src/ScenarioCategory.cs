using SVGImporter;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Groups scenarios, objectives and constraints; supplies their default texts and icon.
	/// </summary>
	[LocalizedType]
	[SavegameGameDataObject(gameDataType = "scenarioCategories")]
	public class ScenarioCategory : ScriptableObject
	{
		public string categoryName;

		public string uiDescriptionFormat;

		public string uiStatusFormat;

		/// <summary>
		/// Unit shown beside an objective amount of this category.
		/// </summary>
		public string objectiveMeasure;

		[NonLocalizedField]
		public SVGAsset svgIcon;
	}
}
