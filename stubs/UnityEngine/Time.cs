// Stands in for the Unity engine's Time: clocks that the engine loop advances by a fixed step a frame.
namespace UnityEngine
{
	public static class Time
	{
		private static float scale = 1f;

		/// <summary>Seconds of game time the last frame took: the engine loop's step times timeScale.</summary>
		public static float deltaTime { get; internal set; }

		public static float unscaledDeltaTime { get; internal set; }

		public static float time { get; internal set; }

		public static float unscaledTime { get; internal set; }

		/// <summary>Real seconds since start as the engine loop counts them (a fixed step a frame).</summary>
		public static float realtimeSinceStartup { get; internal set; }

		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get { return scale; }
			set
			{
				if (value < 0f)
				{
					Debug.LogError("Time.timeScale can't be negative.");
					return;
				}
				scale = value;
			}
		}

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * scale;
			time += deltaTime;
			unscaledTime += step;
			realtimeSinceStartup += step;
		}

		internal static void Reset()
		{
			scale = 1f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			time = 0f;
			unscaledTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
