using System;

namespace BelnoTor
{
	/// <summary>
	/// A pollution difficulty choice: how strong pollution is and how fast it falls off.
	/// </summary>
	[Serializable]
	public class PollutionIntensity
	{
		public float intensity = 1f;
		public float falloff = 1f;
	}
}
