using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The main menu's navigation bar; screens that fill the menu hide it while they are shown.
	/// </summary>
	public class NavigationMenuUI : MonoBehaviour
	{
	}
}
