/*
 * Plays the interface tap clip through the main camera's AudioSource on each pointer press. Awake
 * takes the clip from the AudioManager on the object named Managers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelnoTor
{
	public class PlaySoundOnMouseDown : MonoBehaviour, IPointerDownHandler
	{
		public AudioClip tapClip;

		public void Awake()
		{
			tapClip = GameObject.Find("Managers").GetComponent<AudioManager>().interfaceTapClip;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (tapClip != null)
			{
				Camera.main.GetOrAddComponent<AudioSource>().PlayOneShot(tapClip);
			}
		}
	}
}
