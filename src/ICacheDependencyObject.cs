namespace BelnoTor
{
	/// <summary>
	/// Resolves its lazily looked-up component references ahead of use.
	/// </summary>
	public interface ICacheDependencyObject
	{
		void CacheDependencies();
	}
}
