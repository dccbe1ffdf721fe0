using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A kind of permit an actor needs to build or buy certain buildings.
	/// </summary>
	public class PermitType : ScriptableObject
	{
		public string displayName;
	}
}
