using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Plays the animations over and over while enabled; disabling snaps them to their end state.
	/// </summary>
	public class LoopAnimationController : AnimationControllerBase
	{
		public GameObject animations;

		public List<AnimationComponent> animationComponents = new List<AnimationComponent>();

		private void Awake()
		{
			FindComponents(animations, animationComponents);
		}

		private void OnEnable()
		{
			animationComponents.ForEach(a => a.Restart());
		}

		private void OnDisable()
		{
			animationComponents.ForEach(a => a.Stop());
		}

		private void Update()
		{
			foreach (AnimationComponent component in animationComponents)
			{
				if (!component.isPlaying)
				{
					component.Restart();
				}
			}
		}
	}
}
