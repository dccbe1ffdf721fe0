using System;

namespace BelnoTor
{
	/// <summary>
	/// A query tool parameter whose value is read from the inspected object each time it is shown.
	/// </summary>
	public class QueryParameter : IQueryParameter
	{
		public string name { get; set; }

		/// <summary>
		/// Reads the value from the inspected object (null once the query tool let go of it).
		/// </summary>
		public Func<UnityEngine.Object, string> valueGetter;

		public string value => ManagerBehaviour<QueryToolUI>.instance.GetParameterValue(this);
	}
}
