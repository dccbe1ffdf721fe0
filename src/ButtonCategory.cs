using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A group of input buttons in the key bindings list, known by its asset name.
	/// </summary>
	public class ButtonCategory : ScriptableObject
	{
	}
}
