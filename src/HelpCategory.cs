/*
 * Asset type for help categories, saved as game data under helpCategories.
 */
using UnityEngine;

namespace BelnoTor
{
	[SavegameGameDataObject(gameDataType = "helpCategories")]
	[CreateAssetMenu(menuName = "Rise of Industry/Category/Help Category")]
	public class HelpCategory : DataCategory
	{
	}
}
