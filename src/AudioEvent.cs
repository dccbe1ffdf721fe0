using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A sound that knows how to play itself on an audio source, e.g. a random clip of a set.
	/// </summary>
	public abstract class AudioEvent : ScriptableObject
	{
		public abstract void Play(AudioSource source, float volumeScale, float delay);
	}
}
