/*
 * Shows and hides an object through two sets of animations. Enable activates it, stops the disable
 * animations and restarts the enable ones; Disable does the reverse, and Update deactivates the
 * object once every disable animation has finished. IsEnabled is the requested state, which can be
 * false while the object is still visible.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	public class AnimationDisableController : AnimationControllerBase, IDisableController
	{
		public GameObject enableAnimations;

		public GameObject disableAnimations;

		public List<AnimationComponent> enableAnimationComponents;

		public List<AnimationComponent> disableAnimationComponents;

		public bool IsEnabled { get; private set; }

		private void Awake()
		{
			FindComponents(enableAnimations, enableAnimationComponents);
			FindComponents(disableAnimations, disableAnimationComponents);
			// Starts from the object's own active flag, so a first Enable or Disable call is not
			// skipped.
			IsEnabled = base.gameObject.activeSelf;
		}

		private void OnEnable()
		{
			IsEnabled = true;
			enableAnimationComponents.ForEach(delegate(AnimationComponent a)
			{
				a.Restart();
			});
		}

		private void OnDisable()
		{
			IsEnabled = false;
			enableAnimationComponents.ForEach(delegate(AnimationComponent a)
			{
				a.Stop();
			});
			disableAnimationComponents.ForEach(delegate(AnimationComponent a)
			{
				a.Stop();
			});
		}

		private void Update()
		{
			// All is true on an empty list, so with no disable animations the object deactivates
			// on the next frame.
			if (base.gameObject.activeSelf && !IsEnabled && disableAnimationComponents.All((AnimationComponent c) => !c.isPlaying))
			{
				base.gameObject.SetActive(false);
			}
		}

		public void SetEnabled(bool enabled)
		{
			if (enabled)
			{
				Enable();
			}
			else
			{
				Disable();
			}
		}

		public void Disable()
		{
			if (IsEnabled)
			{
				IsEnabled = false;
				enableAnimationComponents.ForEach(delegate(AnimationComponent c)
				{
					c.Stop();
				});
				disableAnimationComponents.ForEach(delegate(AnimationComponent c)
				{
					c.Restart();
				});
			}
		}

		public void Enable()
		{
			if (!IsEnabled)
			{
				IsEnabled = true;
				// Activating the object can trigger OnEnable, which also restarts the enable
				// animations.
				base.gameObject.SetActive(true);
				disableAnimationComponents.ForEach(delegate(AnimationComponent c)
				{
					c.Stop();
				});
				enableAnimationComponents.ForEach(delegate(AnimationComponent c)
				{
					c.Restart();
				});
			}
		}
	}
}
