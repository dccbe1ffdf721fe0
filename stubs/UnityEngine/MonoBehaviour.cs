// Stands in for the Unity engine's MonoBehaviour: script components that run coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Update and LateUpdate bound once for the engine loop.</summary>
		internal System.Action[] hooks;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine);
		}
	}
}
