using System;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Plays one-shot sounds: audio events, or named clips of a clip set.
	/// </summary>
	public class SoundManager : ManagerBehaviour<SoundManager>
	{
		public enum SoundClipSets
		{
			BuildMode
		}

		[Serializable]
		public class NamedClip
		{
			public string name;

			public AudioClip clip;
		}

		[Serializable]
		public class ClipSet
		{
			public SoundClipSets set;

			public NamedClip[] clips = new NamedClip[0];
		}

		public ClipSet[] clipSets = new ClipSet[0];

		public AudioSource source;

		protected override void Awake()
		{
			base.Awake();
			if (this.source == null)
			{
				this.source = base.gameObject.AddComponent<AudioSource>();
			}
		}

		/// <summary>
		/// Plays the clip of that name from the set at the sound effects volume.
		/// </summary>
		public void PlayOneShot(string clipName, SoundClipSets set)
		{
			foreach (ClipSet clipSet in this.clipSets)
			{
				if (clipSet.set != set)
				{
					continue;
				}
				foreach (NamedClip namedClip in clipSet.clips)
				{
					if (namedClip.name == clipName)
					{
						this.source.PlayOneShot(namedClip.clip, GameOptions.soundEffectsValue);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Plays the event at the position (or here without one) at the given volume after delay seconds.
		/// </summary>
		public void PlayOneShot(AudioEvent audioEvent, Vector3? position, float volume, float delay = 0f)
		{
			if (audioEvent == null)
			{
				return;
			}
			AudioSource player = this.source;
			if (position.HasValue)
			{
				GameObject holder = new GameObject("OneShotAudio");
				holder.transform.position = position.Value;
				player = holder.AddComponent<AudioSource>();
				UnityEngine.Object.Destroy(holder, delay + 10f);
			}
			audioEvent.Play(player, volume, delay);
		}

		/// <summary>
		/// Plays the event here at the volume of the given game option.
		/// </summary>
		public void PlayOneShot(AudioEvent audioEvent, float gameOptionType)
		{
			this.PlayOneShot(audioEvent, null, gameOptionType, 0f);
		}
	}
}
