namespace BelnoTor
{
	/// <summary>
	/// A named value the query tool lists for the object it inspects.
	/// </summary>
	public interface IQueryParameter
	{
		string name { get; }

		string value { get; }
	}
}
