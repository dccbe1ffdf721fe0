using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One module (tab) of the building panel, e.g. loans or research of the headquarters.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/UI/Building Panel Module")]
	public class BuildingPanelModule : ScriptableObject
	{
	}
}
