using System;
using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// The composition chosen for a new world and the player's changes to its operations, applied
	/// to each operation of a matching type just before it runs.
	/// </summary>
	public class WGUserSpecification
	{
		private readonly List<KeyValuePair<Type, Action<WGOperation>>> _overrides = new List<KeyValuePair<Type, Action<WGOperation>>>();

		public WGUserSpecification(WGComposition composition)
		{
			this.composition = composition;
		}

		/// <summary>
		/// Null means the current module's standard composition.
		/// </summary>
		public WGComposition composition { get; }

		public void RegisterOverride<T>(Action<WGOperation> operationOverride) where T : WGOperation
		{
			_overrides.Add(new KeyValuePair<Type, Action<WGOperation>>(typeof(T), operationOverride));
		}

		/// <summary>
		/// Runs the overrides registered for the operation's type, in registration order.
		/// </summary>
		public void ApplyOverrides(WGOperation operation)
		{
			foreach (KeyValuePair<Type, Action<WGOperation>> entry in _overrides)
			{
				if (entry.Key.IsInstanceOfType(operation))
				{
					entry.Value(operation);
				}
			}
		}
	}
}
