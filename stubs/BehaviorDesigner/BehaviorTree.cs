// Stands in for Behavior Designer's Behavior and BehaviorTree: a component holding a task tree and its variables.
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	public abstract class Behavior : MonoBehaviour
	{
		private readonly Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();

		private Task rootTask;

		/// <summary>The tree asset this behaviour runs a copy of.</summary>
		public ExternalBehavior externalBehavior;

		/// <summary>Status the root answered on the last tick; Inactive before the first.</summary>
		public TaskStatus ExecutionStatus { get; private set; }

		public SharedVariable GetVariable(string name)
		{
			return variables.TryGetValue(name, out SharedVariable variable) ? variable : null;
		}

		public void SetVariable(string name, SharedVariable item)
		{
			item.Name = name;
			item.IsShared = true;
			variables[name] = item;
		}

		public void SetVariableValue(string name, object value)
		{
			GetVariable(name)?.SetValue(value);
		}

		/// <summary>Runs the root once, resuming a task that answered Running on the last tick.</summary>
		public TaskStatus Tick()
		{
			if (rootTask == null && externalBehavior != null && externalBehavior.root != null)
			{
				rootTask = externalBehavior.root.Copy();
				rootTask.Attach(this);
			}
			ExecutionStatus = rootTask == null ? TaskStatus.Inactive : rootTask.Run();
			return ExecutionStatus;
		}

		/// <summary>Points each shared variable field of the task at the tree's variable of that name.</summary>
		internal void BindSharedVariables(Task task)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (System.Type type = task.GetType(); type != null && type != typeof(Task); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(flags | BindingFlags.DeclaredOnly))
				{
					if (!typeof(SharedVariable).IsAssignableFrom(field.FieldType))
						continue;
					SharedVariable own = (SharedVariable)field.GetValue(task);
					if (own == null || !own.IsShared || string.IsNullOrEmpty(own.Name))
						continue;
					SharedVariable shared = GetVariable(own.Name);
					if (shared == null)
						SetVariable(own.Name, own);
					else if (field.FieldType.IsInstanceOfType(shared))
						field.SetValue(task, shared);
				}
			}
		}
	}

	public class BehaviorTree : Behavior
	{
	}

	/// <summary>A behaviour tree kept as an asset, which behaviours run copies of.</summary>
	public abstract class ExternalBehavior : ScriptableObject
	{
		[SerializeReference]
		public Task root;
	}

	public class ExternalBehaviorTree : ExternalBehavior
	{
	}
}
