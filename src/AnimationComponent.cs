/*
 * Base for timed animations: subclasses supply Initialize and Animate, and this class drives a
 * normalized time from 0 to 1, passing the eased value to Animate each frame. A normalized time of
 * 1 means idle, and Play, Restart and Stop move it. The chosen StartType decides which lifecycle
 * hook calls Play, and reaching the end runs the StopActionType plus OnStop and onStopEvent.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
	public abstract class AnimationComponent : MonoBehaviour
	{
		[Serializable]
		public enum AnimationType
		{
			FromTo,
			From,
			To
		}

		[Serializable]
		public enum StartType
		{
			Manual,
			Awake,
			Start,
			OnEnable
		}

		[Serializable]
		public enum StopActionType
		{
			None,
			DisableSelf,
			DisableGameObject,
			DestroySelf,
			DestroyGameObject
		}

		public EaseType easeType;

		public StopActionType stopAction;

		public AnimationType animationType;

		public StartType startType;

		public bool useScaledTime;

		public float duration = 1f;

		/// <summary>
		/// Starts at 1 so the component is idle until played; isPlaying is true only while the
		/// value is in [0, 1).
		/// </summary>
		private float normalizedTime = 1f;

		private float speed;

		private bool initialized;

		public bool isPlaying => normalizedTime >= 0f && normalizedTime < 1f;

		protected abstract void Initialize();

		protected abstract void Animate(float normalizedTime);

		public event Action onStopEvent;

		public event Action onStartEvent;

		private void OnValidate()
		{
			UpdateSpeed();
		}

		private void Awake()
		{
			UpdateSpeed();
			InitializeInternal();
			if (startType == StartType.Awake)
			{
				Play();
			}
		}

		private void Start()
		{
			if (startType == StartType.Start)
			{
				Play();
			}
		}

		private void OnEnable()
		{
			if (startType == StartType.OnEnable)
			{
				Play();
			}
		}

		private void UpdateSpeed()
		{
			// Progress per second: duration 2 gives 0.5, so a 0.016 s frame adds 0.008.
			speed = 1f / Mathf.Max(duration, float.MinValue);
		}

		private void Update()
		{
			if (!(normalizedTime >= 1f))
			{
				float time = Mathf.Clamp01(normalizedTime + (useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime) * speed);
				Animate(EasingHelper.Ease(easeType, 0f, 1f, time));
				// OnStopInternal runs before normalizedTime is stored, so stop handlers still see
				// isPlaying as true.
				if (time >= 1f)
				{
					OnStopInternal();
				}
				normalizedTime = time;
			}
		}

		private void OnStartInternal()
		{
			// Initialize runs here on every start as well as once in Awake, so it has to be
			// repeatable.
			Initialize();
			OnStart();
			this.onStartEvent?.Invoke();
		}

		private void OnStopInternal()
		{
			switch (stopAction)
			{
			case StopActionType.DisableSelf:
				base.enabled = false;
				break;
			case StopActionType.DisableGameObject:
				base.gameObject.SetActive(false);
				break;
			case StopActionType.DestroySelf:
				UnityEngine.Object.Destroy(this);
				break;
			case StopActionType.DestroyGameObject:
				UnityEngine.Object.Destroy(base.gameObject);
				break;
			}
			OnStop();
			this.onStopEvent?.Invoke();
		}

		public void Restart()
		{
			if (isPlaying)
			{
				Stop();
			}
			normalizedTime = 0f;
			OnStartInternal();
			Animate(0f);
		}

		public void Play()
		{
			if (normalizedTime >= 1f)
			{
				normalizedTime = 0f;
				OnStartInternal();
				Animate(0f);
			}
		}

		/// <summary>
		/// Stop jumps to the final frame unless told not to, but unlike a natural finish it skips
		/// the stop action and onStopEvent and calls only OnStop.
		/// </summary>
		public void Stop(bool applyAnimation = true)
		{
			if (!(normalizedTime >= 1f))
			{
				if (applyAnimation)
				{
					Animate(1f);
				}
				normalizedTime = 1f;
				OnStop();
			}
		}

		private void InitializeInternal()
		{
			if (!initialized)
			{
				initialized = true;
				Initialize();
			}
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected T FindTarget<T>() where T : UnityEngine.Object
		{
			T result = null;
			// A marker on this object or a parent redirects the search to that object only;
			// otherwise look here first, then up the parents.
			AnimationComponentTarget animationComponentTarget = GetComponentInParent<AnimationComponentTarget>();
			if (animationComponentTarget != null)
			{
				result = animationComponentTarget.GetComponent<T>();
			}
			else
			{
				result = GetComponent<T>();
				if (!result)
				{
					result = GetComponentInParent<T>();
				}
			}
			return result;
		}
	}
}
