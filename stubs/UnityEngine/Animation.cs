// Stand-in for UnityEngine.AnimationCurve/Keyframe (real curve evaluation), AnimationClip, Animation/AnimationState, Animator and UnityEngine.Animations: no poses are computed; playback state is held and given back.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	/// <summary>A curve through keys, cubic Hermite between them using the keys' tangents.</summary>
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		private Keyframe[] m_Keys;

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
		}

		public AnimationCurve()
			: this(new Keyframe[0])
		{
		}

		/// <summary>The keys, sorted by time.</summary>
		public Keyframe[] keys
		{
			get => (Keyframe[])m_Keys.Clone();
			set
			{
				Keyframe[] sorted = (Keyframe[])value.Clone();
				Array.Sort(sorted, (a, b) => a.time.CompareTo(b.time));
				m_Keys = sorted;
			}
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		private static float Wrap(float time, float start, float end, WrapMode mode)
		{
			float span = end - start;
			if (span <= 0f)
				return start;
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, span);
				default:
					return Mathf.Clamp(time, start, end);
			}
		}

		public float Evaluate(float time)
		{
			Keyframe[] k = m_Keys;
			if (k.Length == 0)
				return 0f;
			if (k.Length == 1)
				return k[0].value;
			float start = k[0].time;
			float end = k[k.Length - 1].time;
			if (time < start)
				time = Wrap(time, start, end, preWrapMode);
			else if (time > end)
				time = Wrap(time, start, end, postWrapMode);
			int i = 0;
			while (i < k.Length - 2 && time > k[i + 1].time)
				i++;
			Keyframe k0 = k[i];
			Keyframe k1 = k[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	/// <summary>Playback state of one clip on a legacy Animation.</summary>
	[Serializable]
	public sealed class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public WrapMode wrapMode { get; set; }

		public float length => clip != null ? clip.length : 0f;

		/// <summary>Time as a fraction of the clip's length.</summary>
		public float normalizedTime
		{
			get => length > 0f ? time / length : 0f;
			set => time = value * length;
		}

		public static implicit operator bool(AnimationState state) => state != null;
	}

	public sealed class Animation : Behaviour
	{
		private AnimationClip m_Clip;
		private List<AnimationState> m_States = new List<AnimationState>();

		/// <summary>The default clip; setting it adds a state for it.</summary>
		public AnimationClip clip
		{
			get => m_Clip;
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null)
					AddClip(value, value.name);
			}
		}

		public AnimationState this[string name] => m_States.Find(s => s.name == name);

		public void AddClip(AnimationClip clip, string newName)
		{
			m_States.RemoveAll(s => s.name == newName);
			m_States.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_Name;
		internal int m_FullPath;
		internal float m_NormalizedTime;
		internal float m_Speed;

		public int shortNameHash => m_Name;
	}

	/// <summary>Holds the state each layer was last told to play; there is no controller here to move it on.</summary>
	public class Animator : Behaviour
	{
		[Serializable]
		private sealed class LayerState
		{
			public int layer;
			public int stateHash;
			public float normalizedTime;
		}

		private List<LayerState> m_Layers = new List<LayerState>();

		public float speed { get; set; } = 1f;

		/// <summary>The number the engine uses for a state or parameter name (a CRC-32 of its text).</summary>
		public static int StringToHash(string name)
		{
			return (int)(PngCodec.Crc(0xFFFFFFFFu, Encoding.UTF8.GetBytes(name ?? string.Empty)) ^ 0xFFFFFFFFu);
		}

		private LayerState Layer(int layer)
		{
			if (layer < 0)
				layer = 0;
			LayerState state = m_Layers.Find(l => l.layer == layer);
			if (state == null)
			{
				state = new LayerState { layer = layer };
				m_Layers.Add(state);
			}
			return state;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

		/// <summary>Switches the layer to the state; a time of negative infinity keeps the time it had.</summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			LayerState state = Layer(layer);
			state.stateHash = stateNameHash;
			if (!float.IsNegativeInfinity(normalizedTime))
				state.normalizedTime = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState state = Layer(layerIndex);
			return new AnimatorStateInfo { m_Name = state.stateHash, m_FullPath = state.stateHash, m_NormalizedTime = state.normalizedTime, m_Speed = speed };
		}
	}
}

namespace UnityEngine.Animations
{
	/// <summary>Axes a constraint acts on.</summary>
	[Flags]
	public enum Axis
	{
		None = 0,
		X = 1,
		Y = 2,
		Z = 4
	}
}
