// Stands in for the maker's data-binding library: a button's call to a method of a bound object.
using System;
using System.Globalization;
using System.Reflection;

namespace UI.DataBindings
{
	/// <summary>
	/// What a button calls (a persistent call to <see cref="Call"/> with the argument as its string): the method named
	/// <see cref="methodName"/> of the object its path reads, handed the argument as the method's parameter type.
	/// </summary>
	public class DataBindingCall : DataBindingLeaf
	{
		public string methodName;

		public void Call(string argument)
		{
			object target = ReadValue();
			if (target == null)
				return;
			MethodInfo method = target.GetType().GetMethod(methodName);
			method.Invoke(target, new[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
		}

		protected override void OnValueChanged(object value)
		{
		}
	}
}
