// Stand-in for UnityEngine.Mathf: float math helpers with the engine's documented semantics.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int value) => Math.Abs(value);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);

		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;

		/// <summary>Sign is 1 for zero and positive values, as in the engine.</summary>
		public static float Sign(float f) => f >= 0f ? 1f : -1f;

		public static float Round(float f) => (float)Math.Round(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		/// <summary>Rounds half to even, as the engine does.</summary>
		public static int RoundToInt(float f) => (int)Math.Round(f);

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				value = min;
			else if (value > max)
				value = max;
			return value;
		}
		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				value = min;
			else if (value > max)
				value = max;
			return value;
		}
		public static float Clamp01(float value) => value < 0f ? 0f : (value > 1f ? 1f : value);

		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;

		public static float LerpAngle(float a, float b, float t)
		{
			float delta = Repeat(b - a, 360f);
			if (delta > 180f)
				delta -= 360f;
			return a + delta * Clamp01(t);
		}

		public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Abs(t - length);
		}

		/// <summary>Compares with a tolerance relative to the magnitudes, floored at a multiple of the smallest float.</summary>
		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);
		}

		/// <summary>Gradient noise on the plane, in roughly 0..1 (0.5 at whole-number coordinates).</summary>
		public static float PerlinNoise(float x, float y) => PerlinNoiseSource.Sample(x, y);
	}

	internal static class PerlinNoiseSource
	{
		private static readonly int[] perm = BuildPermutation();

		private static int[] BuildPermutation()
		{
			// A fixed shuffle so that the noise field is the same on every run.
			int[] p = new int[256];
			for (int i = 0; i < 256; i++)
				p[i] = i;
			uint state = 0x9E3779B9u;
			for (int i = 255; i > 0; i--)
			{
				state ^= state << 13;
				state ^= state >> 17;
				state ^= state << 5;
				int j = (int)(state % (uint)(i + 1));
				int tmp = p[i];
				p[i] = p[j];
				p[j] = tmp;
			}
			int[] doubled = new int[512];
			for (int i = 0; i < 512; i++)
				doubled[i] = p[i & 255];
			return doubled;
		}

		private static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

		private static float Grad(int hash, float x, float y)
		{
			switch (hash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		public static float Sample(float x, float y)
		{
			float fx = (float)Math.Floor(x);
			float fy = (float)Math.Floor(y);
			int xi = (int)((long)fx & 255);
			int yi = (int)((long)fy & 255);
			float xf = x - fx;
			float yf = y - fy;
			float u = Fade(xf);
			float v = Fade(yf);
			int aa = perm[perm[xi] + yi];
			int ab = perm[perm[xi] + yi + 1];
			int ba = perm[perm[xi + 1] + yi];
			int bb = perm[perm[xi + 1] + yi + 1];
			float x1 = Mathf.LerpUnclamped(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u);
			float x2 = Mathf.LerpUnclamped(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u);
			float n = Mathf.LerpUnclamped(x1, x2, v);
			// The result is clamped into 0..1 here, unlike Unity's Mathf.PerlinNoise, whose value
			// can fall slightly below 0 or above 1.
			return Mathf.Clamp01((n + 1f) * 0.5f);
		}
	}
}
