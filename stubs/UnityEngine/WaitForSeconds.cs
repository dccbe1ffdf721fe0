// Stands in for the Unity engine's yield instructions: WaitForSeconds, WaitForEndOfFrame, WaitForSecondsRealtime, CustomYieldInstruction.
using System.Collections;

namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current => null;

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float waitUntil = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (waitUntil < 0f)
					waitUntil = Time.realtimeSinceStartup + waitTime;
				// Time.realtimeSinceStartup here grows by a fixed step each frame, unlike Unity's
				// wall clock, so the wait counts frames.
				bool waiting = Time.realtimeSinceStartup < waitUntil;
				if (!waiting)
					waitUntil = -1f;
				return waiting;
			}
		}

		public override void Reset()
		{
			waitUntil = -1f;
		}
	}
}
