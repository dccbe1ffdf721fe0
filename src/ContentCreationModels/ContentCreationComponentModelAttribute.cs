using System;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// Marks a content model of a component and names the component type it sets up.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ContentCreationComponentModelAttribute : Attribute
	{
		public Type componentType { get; set; }
	}
}
