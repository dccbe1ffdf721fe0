using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// A component that adds its parameters to the query tool when its object is inspected.
	/// </summary>
	public interface IQueryInfoProvider
	{
		void CollectParameters(List<IQueryParameter> parameters);
	}
}
