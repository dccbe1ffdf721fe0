using System;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// The name under which validation reports a model field, e.g. the entity field it fills.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class CCMValidationFieldAliasAttribute : Attribute
	{
		public CCMValidationFieldAliasAttribute(string alias)
		{
			this.alias = alias;
		}

		public string alias { get; }
	}
}
