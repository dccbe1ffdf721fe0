// Stands in for Behavior Designer's composite tasks: Sequence and Selector run their children in order.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
	public abstract class ParentTask : Task
	{
		[UnityEngine.SerializeReference]
		public List<Task> Children = new List<Task>();

		protected int currentChild;

		public override void OnStart()
		{
			currentChild = 0;
		}

		internal override Task Copy()
		{
			ParentTask copy = (ParentTask)base.Copy();
			copy.Children = Children.ConvertAll(child => child.Copy());
			return copy;
		}

		internal override void Attach(Behavior owner)
		{
			base.Attach(owner);
			foreach (Task child in Children)
				child.Attach(owner);
		}
	}

	/// <summary>Runs its children in order until one fails; succeeds once all have.</summary>
	public class Sequence : ParentTask
	{
		public override TaskStatus OnUpdate()
		{
			while (currentChild < Children.Count)
			{
				TaskStatus status = Children[currentChild].Run();
				if (status != TaskStatus.Success)
					return status;
				currentChild++;
			}
			return TaskStatus.Success;
		}
	}

	/// <summary>Runs its children in order until one succeeds; fails once all have.</summary>
	public class Selector : ParentTask
	{
		public override TaskStatus OnUpdate()
		{
			while (currentChild < Children.Count)
			{
				TaskStatus status = Children[currentChild].Run();
				if (status != TaskStatus.Failure)
					return status;
				currentChild++;
			}
			return TaskStatus.Failure;
		}
	}
}
