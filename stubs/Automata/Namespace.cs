// Stands in for the maker's Automata library: the tutorial objectives import this namespace but call nothing of it, so it only has to exist.
namespace Automata
{
	internal static class NamespaceAnchor
	{
	}
}
