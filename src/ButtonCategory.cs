using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A group of input buttons in the key bindings list, known by its asset name.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Input Button Category")]
	public class ButtonCategory : ScriptableObject
	{
	}
}
