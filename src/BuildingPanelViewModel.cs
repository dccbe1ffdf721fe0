using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The panel of one building.
	/// </summary>
	public class BuildingPanelViewModel : MonoBehaviour
	{
		public Building building { get; set; }
	}
}
