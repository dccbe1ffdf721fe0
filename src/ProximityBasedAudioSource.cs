using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A looping sound of a place (e.g. a town's ambiance) that is heard while the camera is
	/// within range of it.
	/// </summary>
	public class ProximityBasedAudioSource : MonoBehaviour
	{
		public AudioEvent audioEvent;

		public float range = 30f;

		public bool isAudible { get; private set; }

		private AudioSource _source;

		private void Update()
		{
			Camera camera = Camera.main;
			bool audible = this.audioEvent != null && camera != null && Vector3.Distance(camera.transform.position, base.transform.position) <= this.range;
			if (audible == this.isAudible)
			{
				return;
			}
			this.isAudible = audible;
			if (this._source == null)
			{
				this._source = base.gameObject.AddComponent<AudioSource>();
				this._source.loop = true;
			}
			if (audible)
			{
				this.audioEvent.Play(this._source, GameOptions.soundEffectsValue, 0f);
			}
			else
			{
				this._source.Stop();
			}
		}

		private void OnDisable()
		{
			if (this._source != null)
			{
				this._source.Stop();
			}
			this.isAudible = false;
		}
	}
}
