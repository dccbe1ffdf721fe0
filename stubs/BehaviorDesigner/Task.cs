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

		/// <summary>The task as a tree of its own for another behaviour: the same settings, its own variables and state.</summary>
		internal virtual Task Copy()
		{
			Task copy = (Task)MemberwiseClone();
			copy.running = false;
			for (System.Type type = GetType(); type != typeof(Task); type = type.BaseType)
			{
				foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (field.GetValue(this) is SharedVariable variable)
						field.SetValue(copy, variable.Copy());
				}
			}
			return copy;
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
