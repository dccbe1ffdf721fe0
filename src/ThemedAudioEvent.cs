using System;

namespace BelnoTor
{
	/// <summary>
	/// A sound given by game data; the value stands for the sound wherever it is read.
	/// </summary>
	[Serializable]
	public class ThemedAudioEvent
	{
		public AudioEvent value;

		public ThemedAudioEvent(AudioEvent value)
		{
			this.value = value;
		}

		public static implicit operator AudioEvent(ThemedAudioEvent themed)
		{
			return (themed != null) ? themed.value : null;
		}
	}
}
