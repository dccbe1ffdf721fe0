// Stands in for Behavior Designer's Task, Action and Conditional: the nodes of a behaviour tree.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	/// <summary>
	/// A node run by its tree: OnStart when it is entered, OnUpdate on every tick, OnEnd once it no longer
	/// answers Running.
	/// </summary>
	public abstract class Task
	{
		private bool running;

		public Behavior Owner { get; internal set; }

		public GameObject gameObject => Owner != null ? Owner.gameObject : null;

		public Transform transform => Owner != null ? Owner.transform : null;

		public virtual void OnStart()
		{
		}

		public virtual TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}

		public virtual void OnEnd()
		{
		}

		internal virtual void Attach(Behavior owner)
		{
			Owner = owner;
			owner.BindSharedVariables(this);
		}

		internal TaskStatus Run()
		{
			if (!running)
			{
				running = true;
				OnStart();
			}
			TaskStatus status = OnUpdate();
			if (status != TaskStatus.Running)
			{
				running = false;
				OnEnd();
			}
			return status;
		}
	}

	/// <summary>A task that changes the game.</summary>
	public abstract class Action : Task
	{
	}
}
