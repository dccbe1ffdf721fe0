using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// What a payment was for; bills are summed per category.
	/// </summary>
	[SavegameGameDataObject(gameDataType = "moneyBillCategories")]
	public class MoneyBillCategory : ScriptableObject
	{
		public string categoryName;
		public SVGImporter.SVGAsset svgIcon;
	}
}
