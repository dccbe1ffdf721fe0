using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A campaign the assistant leads the player through.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Campaign/Campaign Config")]
	public class CampaignConfig : ScriptableObject
	{
	}
}
