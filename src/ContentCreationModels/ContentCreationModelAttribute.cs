using System;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// Marks a content model class and names the entity type it creates.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ContentCreationModelAttribute : Attribute
	{
		public Type entityType { get; set; }

		/// <summary>
		/// Whether the model is found when looking up the model for its entity type.
		/// </summary>
		public bool registerLookup { get; set; } = true;
	}
}
