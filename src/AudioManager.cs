using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Sounds of building: placing a building and turning it while placing.
	/// </summary>
	public class AudioManager : ManagerBehaviour<AudioManager>
	{
		public AudioClip interfaceTapClip;

		public AudioClip buildingRotateClip;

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
		/// Plays the building's own placement sound, if it has one, at the building.
		/// </summary>
		public void PlayBuildingPlacementClip(Building building)
		{
			AudioEvent placementEvent = building.placementAudioEvent;
			if (placementEvent == null || ManagerBehaviour<SoundManager>.instance == null)
			{
				return;
			}
			ManagerBehaviour<SoundManager>.instance.PlayOneShot(placementEvent, new Vector3?(building.transform.position), GameOptions.soundEffectsValue, 0f);
		}

		public void PlayBuildingRotateClip()
		{
			if (this.buildingRotateClip != null)
			{
				this.source.PlayOneShot(this.buildingRotateClip, GameOptions.soundEffectsValue);
			}
		}
	}
}
