using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Plays one of its clips at random, with a volume and pitch picked from their ranges.
	/// </summary>
	public class SimpleAudioEvent : AudioEvent
	{
		public AudioClip[] clips = new AudioClip[0];

		public RangedFloat volume = new RangedFloat(1, 1);

		public RangedFloat pitch = new RangedFloat(1, 1);

		public override void Play(AudioSource source, float volumeScale, float delay)
		{
			if (clips.Length == 0)
			{
				return;
			}

			source.clip = clips[Random.Range(0, clips.Length)];
			source.volume = Random.Range(volume.min, volume.max) * volumeScale;
			source.pitch = Random.Range(pitch.min, pitch.max);
			source.PlayDelayed(delay);
		}
	}
}
