namespace BelnoTor
{
	/// <summary>
	/// Gives the data category to show an object of type T under instead of its own.
	/// </summary>
	public interface IDataCategoryProvider<T>
	{
		DataCategory GetOverrideCategory(T obj);
	}
}
