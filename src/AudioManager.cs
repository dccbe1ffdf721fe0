using System.Collections.Generic;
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

		public AudioClip networkPlacementClip;

		public AudioClip networkUpgradeClip;

		public AudioClip bridgePlacementClip;

		public AudioClip tunnelPlacementClip;

		private int _newNetworkTiles;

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
			ManagerBehaviour<SoundManager>.instance.PlayOneShot(placementEvent, building.transform.position, GameOptions.soundEffectsValue, 0f);
		}

		public void PlayBuildingRotateClip()
		{
			if (this.buildingRotateClip != null)
			{
				this.source.PlayOneShot(this.buildingRotateClip, GameOptions.soundEffectsValue);
			}
		}

		/// <summary>
		/// Called before the path is placed: notes how many of its tiles the network does not
		/// hold yet.
		/// </summary>
		public void PrePlayConnectivityNetworkClip(ConnectivityNetwork network, List<int> tiles, int tier, bool oneWay)
		{
			this._newNetworkTiles = 0;
			foreach (int tile in tiles)
			{
				if (!network.realityLayer.At(tile))
				{
					this._newNetworkTiles++;
				}
			}
		}

		/// <summary>
		/// Called after the path is placed: the placement sound when it added tiles, else the
		/// upgrade sound.
		/// </summary>
		public void PlayConnectivityNetworkClip(ConnectivityNetwork network, List<int> tiles, int tier, bool oneWay)
		{
			this.PlayClip(this._newNetworkTiles > 0 ? this.networkPlacementClip : this.networkUpgradeClip);
		}

		public void PlayWormholeClip(WormholeType type, ConnectivityNetwork network)
		{
			this.PlayClip(type == WormholeType.BRIDGE ? this.bridgePlacementClip : this.tunnelPlacementClip);
		}

		private void PlayClip(AudioClip clip)
		{
			if (clip != null)
			{
				this.source.PlayOneShot(clip, GameOptions.soundEffectsValue);
			}
		}
	}
}
