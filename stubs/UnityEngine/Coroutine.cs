// Stands in for the Unity engine's Coroutine and YieldInstruction: a running routine the engine loop steps.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

		/// <summary>What the routine waits for before its next step; null means the next frame.</summary>
		internal Func<bool> ready;
		internal bool atEndOfFrame;
		internal Coroutine waitingOn;
		internal int lastStepFrame = -1;
		internal bool finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}
	}
}
