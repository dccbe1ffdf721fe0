using System;

namespace BelnoTor
{
	/// <summary>
	/// What the query tool shows about the inspected object besides its parameters.
	/// </summary>
	[Serializable]
	public class QueryInfo
	{
		public string title;
	}
}
