using System;

namespace BelnoTor
{
	/// <summary>
	/// Shows an int field as a mask of the given flags enum's values.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class EnumFlagsAttribute : Attribute
	{
		public EnumFlagsAttribute(Type enumType)
		{
			this.enumType = enumType;
		}

		public Type enumType { get; }
	}
}
