using System;

namespace BelnoTor
{
	/// <summary>
	/// Two-dimensional simplex noise summed over octaves. The field is fixed; callers move through
	/// it by offsetting the coordinates. Safe to use from several threads.
	/// </summary>
	public class SimplexHeightMap
	{
		private static readonly int[][] Gradients =
		{
			new[] {1, 1}, new[] {-1, 1}, new[] {1, -1}, new[] {-1, -1},
			new[] {1, 0}, new[] {-1, 0}, new[] {0, 1}, new[] {0, -1}
		};

		private static readonly double F2 = 0.5 * (Math.Sqrt(3.0) - 1.0);
		private static readonly double G2 = (3.0 - Math.Sqrt(3.0)) / 6.0;

		private readonly int[] _permutation = new int[512];

		public SimplexHeightMap()
		{
			// A fixed shuffle keeps the field the same in every run.
			var source = new int[256];
			for (int i = 0; i < source.Length; i++)
			{
				source[i] = i;
			}

			var random = new Random(0x5eed);
			for (int i = source.Length - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				int swap = source[i];
				source[i] = source[j];
				source[j] = swap;
			}

			for (int i = 0; i < _permutation.Length; i++)
			{
				_permutation[i] = source[i & 255];
			}
		}

		/// <summary>
		/// Fractal noise in 0..1: each octave multiplies the frequency by lacunarity and the weight
		/// by persistence; the sum is divided by the total weight.
		/// </summary>
		public float Get(float x, float y, float frequency, int octaves, float lacunarity, float persistence)
		{
			double sum = 0.0;
			double weight = 1.0;
			double totalWeight = 0.0;
			double f = frequency;
			for (int i = 0; i < Math.Max(1, octaves); i++)
			{
				sum += Noise(x * f, y * f) * weight;
				totalWeight += weight;
				weight *= persistence;
				f *= lacunarity;
			}

			double value = totalWeight > 0.0 ? sum / totalWeight : 0.0;
			return (float) ((value + 1.0) * 0.5);
		}

		/// <summary>
		/// Simplex noise in -1..1.
		/// </summary>
		public double Noise(double x, double y)
		{
			double s = (x + y) * F2;
			int i = (int) Math.Floor(x + s);
			int j = (int) Math.Floor(y + s);
			double t = (i + j) * G2;
			double x0 = x - (i - t);
			double y0 = y - (j - t);

			int i1 = x0 > y0 ? 1 : 0;
			int j1 = x0 > y0 ? 0 : 1;

			double x1 = x0 - i1 + G2;
			double y1 = y0 - j1 + G2;
			double x2 = x0 - 1.0 + 2.0 * G2;
			double y2 = y0 - 1.0 + 2.0 * G2;

			int ii = i & 255;
			int jj = j & 255;

			double n0 = Corner(x0, y0, _permutation[ii + _permutation[jj]]);
			double n1 = Corner(x1, y1, _permutation[ii + i1 + _permutation[jj + j1]]);
			double n2 = Corner(x2, y2, _permutation[ii + 1 + _permutation[jj + 1]]);

			// Scales the sum to about -1..1.
			return Math.Max(-1.0, Math.Min(1.0, 70.0 * (n0 + n1 + n2)));
		}

		private static double Corner(double x, double y, int hash)
		{
			double t = 0.5 - x * x - y * y;
			if (t < 0.0)
			{
				return 0.0;
			}

			int[] gradient = Gradients[hash & 7];
			t *= t;
			return t * t * (gradient[0] * x + gradient[1] * y);
		}
	}
}
