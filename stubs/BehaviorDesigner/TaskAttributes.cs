// Stands in for Behavior Designer's task attributes: the name, category and description a task shows in the editor.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TaskCategoryAttribute : Attribute
	{
		public TaskCategoryAttribute(string category)
		{
			Category = category;
		}

		public string Category { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TaskNameAttribute : Attribute
	{
		public TaskNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
