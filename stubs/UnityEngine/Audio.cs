// Stand-in for UnityEngine.AudioClip and AudioSource: nothing is heard; what is played and for how long is tracked on the game clock.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; } = 44100;

		/// <summary>Seconds the clip lasts.</summary>
		public float length => frequency > 0 ? (float)samples / frequency : 0f;

		private AudioClip()
		{
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private float m_Volume = 1f;
		private float m_PlayEnds = -1f;
		private float m_OneShotEnds = -1f;
		private bool m_Playing;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public int priority { get; set; } = 128;

		public float volume
		{
			get => m_Volume;
			set => m_Volume = Mathf.Clamp01(value);
		}

		private float Duration(AudioClip c) => c.length / Math.Max(Math.Abs(pitch), 1E-06f);

		/// <summary>Plays the clip after delay seconds; it counts as playing from now until it has run its length after the delay.</summary>
		public void PlayDelayed(float delay)
		{
			if (clip == null)
				return;
			m_Playing = true;
			m_PlayEnds = Time.time + Math.Max(delay, 0f) + Duration(clip);
		}

		public void Stop()
		{
			m_Playing = false;
			m_OneShotEnds = -1f;
		}

		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

		/// <summary>Plays the clip once alongside whatever plays; an absent clip is an error, as in the engine.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
				return;
			}
			m_OneShotEnds = Math.Max(m_OneShotEnds, Time.time + Duration(clip));
		}
	}
}
