using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The world generation operations that make up a world, in the order they run.
	/// </summary>
	public class WGComposition : ScriptableObject
	{
		public List<WGOperation> operations = new List<WGOperation>();
	}
}
