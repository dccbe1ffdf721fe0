using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// One step of world generation. The world runs a copy of the asset: Initialize, OnExecuting,
	/// Execute, then OnExecuted, which runs the actions queued for the main thread.
	/// </summary>
	public abstract class WGOperation : ScriptableObject
	{
		protected const int WORLD_PARALLEL_BATCH_SIZE = 1024;
		protected const int WORLD_PARALLEL_BATCH_SIZE_2 = 4096;

		protected World world { get; private set; }

		private readonly List<Action> _mainThreadActions = new List<Action>();

		public virtual void Initialize(World world)
		{
			this.world = world;
		}

		/// <summary>
		/// Starts with an empty main thread queue.
		/// </summary>
		public virtual void OnExecuting(WGBlackboard blackboard)
		{
			lock (_mainThreadActions)
			{
				_mainThreadActions.Clear();
			}
		}

		public abstract WGResult Execute(WGBlackboard blackboard);

		/// <summary>
		/// Runs and clears the queued main thread actions in the order they were queued.
		/// </summary>
		public virtual void OnExecuted(WGBlackboard blackboard)
		{
			Action[] actions;
			lock (_mainThreadActions)
			{
				actions = _mainThreadActions.ToArray();
				_mainThreadActions.Clear();
			}

			foreach (Action action in actions)
			{
				action();
			}
		}

		/// <summary>
		/// Queues work that must run on the main thread once the operation has executed.
		/// </summary>
		protected void EnqueueMainThreadAction(Action action)
		{
			lock (_mainThreadActions)
			{
				_mainThreadActions.Add(action);
			}
		}
	}
}
