using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tag asset used to classify buildings; all behaviour comes from the Tag base class.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Building/Tag")]
	[SavegameGameDataObject(gameDataType = "buildingTags")]
	public class BuildingTag : Tag<BuildingTag>
	{
	}
}
