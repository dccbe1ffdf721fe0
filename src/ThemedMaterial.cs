using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A material given by game data; the value stands for the material wherever it is read.
	/// </summary>
	[Serializable]
	public class ThemedMaterial
	{
		public Material value;

		public ThemedMaterial(Material value)
		{
			this.value = value;
		}

		public static implicit operator Material(ThemedMaterial themed)
		{
			return (themed != null) ? themed.value : null;
		}
	}
}
