// Stands in for the maker's UI.DataBindings.Providers library: QueryToolUI.cs imports this namespace but calls nothing of it, so it only has to exist.
namespace UI.DataBindings.Providers
{
	internal static class NamespaceAnchor
	{
	}
}
