/*
 * Switches a building's animations and proximity audio on or off depending on whether the building
 * is enabled, working, has its requirements met, and is visible to the cull manager. Checks come
 * from CustomUpdateManager at randomised intervals, and components change only when the result
 * changes. OnVisualizationChanged collects the animation components of a new model, can start them
 * at random points, and forces an update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Serialization;

namespace BelnoTor
{
	public class BuildingEffectsChecker : BuildingBehaviour, IVisualizationChangedListener, ICustomUpdateble
	{
		private void Awake()
		{
			this._cullObject = base.GetComponent<ICullObject>();
			base.GetComponents<ProximityBasedAudioSource>(this._audioSources);
			this._timeToNextUpdate = this.averageUpdateInterval;
		}

		private void OnEnable()
		{
			ManagerBehaviour<CustomUpdateManager>.instance.Register(this);
		}

		public void CustomUpdate()
		{
			if (ManagerBehaviour<SpeedControls>.instance.isPaused)
			{
				return;
			}
			// Counts down in unscaled time, so game speed does not change the rate; while the game
			// is paused the countdown is frozen.
			this._timeToNextUpdate -= Time.unscaledDeltaTime;
			if (this._timeToNextUpdate < 0f)
			{
				this.UpdateEffects(false);
				// The next check comes after 0.5 to 1.5 times the average, for example 0.5 to 1.5
				// seconds with the default of 1, which spreads checks out across buildings.
				this._timeToNextUpdate = this.averageUpdateInterval * (0.5f + UnityEngine.Random.value);
			}
		}

		private bool EffectsEnabled()
		{
			// IsStateFlagSet needs every bit, so all three flags must be set and both cull checks
			// must pass.
			return base.building.IsStateFlagSet(BuildingStateFlags.UserEnabled | BuildingStateFlags.IsWorking | BuildingStateFlags.RequirementsMet) && ManagerBehaviour<CullManager>.instance.IsVisible(this.cullGroup) && ManagerBehaviour<CullManager>.instance.IsVisible(this._cullObject);
		}

		private void UpdateEffects(bool forceUpdate = false)
		{
			bool effectsEnabled = this.EffectsEnabled();
			if (!forceUpdate && effectsEnabled == this._effectsEnabledLastFrame)
			{
				return;
			}
			foreach (Behaviour behaviour in this._animationBehaviours)
			{
				behaviour.enabled = effectsEnabled;
			}
			using (List<ProximityBasedAudioSource>.Enumerator enumerator = this._audioSources.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ProximityBasedAudioSource proximityBasedAudioSource = enumerator.Current;
					// Destroyed audio sources fail this test and are skipped.
					if (proximityBasedAudioSource)
					{
						proximityBasedAudioSource.enabled = effectsEnabled;
					}
				}
			}
			this._effectsEnabledLastFrame = effectsEnabled;
		}

		public void OnVisualizationChanged(GameObject visualization)
		{
			this._animationBehaviours.Clear();
			List<Animation> animations = ListPool<Animation>.Get();
			visualization.GetComponentsInChildren<Animation>(animations);
			foreach (Animation animation in animations)
			{
				this._animationBehaviours.Add(animation);
				if (this.offsetAnimations && animation.clip)
				{
					AnimationState animationState = animation[animation.clip.name];
					if (animationState)
					{
						// A random start point keeps copies of the same building from animating in
						// lockstep.
						animationState.normalizedTime = UnityEngine.Random.value;
					}
				}
			}
			ListPool<Animation>.Return(animations);
			List<Animator> animators = ListPool<Animator>.Get();
			visualization.GetComponentsInChildren<Animator>(animators);
			foreach (Animator animator in animators)
			{
				this._animationBehaviours.Add(animator);
				if (this.offsetAnimations)
				{
					animator.Play(animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, UnityEngine.Random.value);
				}
			}
			ListPool<Animator>.Return(animators);
			// Forced because the newly collected components may not match the cached state, even
			// when the enabled result has not changed.
			this.UpdateEffects(true);
		}

		[FormerlySerializedAs("forceAnimations")]
		public bool forceEffects = true;

		[FormerlySerializedAs("animate")]
		public bool forceEffectsValue = true;

		public bool offsetAnimations = true;

		[FormerlySerializedAs("updateInterval")]
		public float averageUpdateInterval = 1f;

		public CullGroupDefinition cullGroup;

		private float _timeToNextUpdate;

		private bool _effectsEnabledLastFrame;

		private ICullObject _cullObject;

		private List<Behaviour> _animationBehaviours = new List<Behaviour>();

		private List<ProximityBasedAudioSource> _audioSources = new List<ProximityBasedAudioSource>();
	}
}
