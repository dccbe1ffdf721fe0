using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tag asset used to classify buildings; all behaviour comes from the Tag base class.
	/// </summary>
	[SavegameGameDataObject(gameDataType = "buildingTags")]
	public class BuildingTag : Tag<BuildingTag>
	{
		/// <summary>
		/// Name of the game data tag every shop carries.
		/// </summary>
		public const string SHOP_TAG_NAME = "Shop";

		/// <summary>
		/// The shop tag of the loaded game data; null when there is none.
		/// </summary>
		public static BuildingTag ShopTag => GameData.instance.GetAsset<BuildingTag>(SHOP_TAG_NAME);
	}
}
