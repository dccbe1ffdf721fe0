// Stands in for the maker's UI library: PlacePathTutorialObjective.cs imports this namespace but calls nothing of it, so it only has to exist.
namespace UI
{
	internal static class NamespaceAnchor
	{
	}
}
