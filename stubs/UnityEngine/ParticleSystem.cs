// Stand-in for UnityEngine.ParticleSystem: no particles are simulated; play/stop state and module settings are held and given back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public sealed class ParticleSystem : Component
	{
		[Serializable]
		private sealed class Settings
		{
			public Vector3 shapeScale = Vector3.one;
			public List<Burst> bursts = new List<Burst>();
		}

		private Settings m_Settings = new Settings();
		private bool m_Started;
		private bool m_Emitting;

		/// <summary>Starts when its object is active unless told otherwise, as in the engine.</summary>
		public bool playOnAwake { get; set; } = true;

		public bool isEmitting => gameObject.activeInHierarchy && (m_Started ? m_Emitting : playOnAwake);

		public ShapeModule shape => new ShapeModule(this);

		public EmissionModule emission => new EmissionModule(this);

		private IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren)
				return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play() => Play(true);

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.m_Started = true;
				system.m_Emitting = true;
			}
		}

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.m_Started = true;
				system.m_Emitting = false;
			}
		}

		[Serializable]
		public struct Burst
		{
			public float time { get; set; }
			public short minCount { get; set; }
			public short maxCount { get; set; }

			public Burst(float _time, short _count)
			{
				time = _time;
				minCount = _count;
				maxCount = _count;
			}

			public Burst(float _time, int _count)
				: this(_time, (short)_count)
			{
			}
		}

		/// <summary>A view of the system's shape settings; setting through it changes the system.</summary>
		public struct ShapeModule
		{
			private readonly ParticleSystem m_System;

			internal ShapeModule(ParticleSystem system)
			{
				m_System = system;
			}

			public Vector3 scale
			{
				get => m_System.m_Settings.shapeScale;
				set => m_System.m_Settings.shapeScale = value;
			}
		}

		/// <summary>A view of the system's emission settings; setting through it changes the system.</summary>
		public struct EmissionModule
		{
			private readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem system)
			{
				m_System = system;
			}

			/// <summary>Sets the burst at index, growing the list when index is just past its end.</summary>
			public void SetBurst(int index, Burst burst)
			{
				List<Burst> bursts = m_System.m_Settings.bursts;
				if (index == bursts.Count)
					bursts.Add(burst);
				else
					bursts[index] = burst;
			}
		}
	}
}
