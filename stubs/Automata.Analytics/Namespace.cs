// Stands in for the maker's Automata.Analytics library: DifficultyScreenViewModel.cs imports this namespace but calls nothing of it, so it only has to exist.
namespace Automata.Analytics
{
	internal static class NamespaceAnchor
	{
	}
}
