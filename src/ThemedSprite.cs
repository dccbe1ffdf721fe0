using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A sprite given by game data; the value stands for the sprite wherever it is read.
	/// </summary>
	[Serializable]
	public class ThemedSprite
	{
		public Sprite value;

		public ThemedSprite(Sprite value)
		{
			this.value = value;
		}

		public static implicit operator Sprite(ThemedSprite themed)
		{
			return (themed != null) ? themed.value : null;
		}
	}
}
