namespace BelnoTor
{
	/// <summary>
	/// A query tool parameter with a fixed value.
	/// </summary>
	public class StaticQueryParameter : IQueryParameter
	{
		public string name { get; set; }

		public string value { get; set; }
	}
}
