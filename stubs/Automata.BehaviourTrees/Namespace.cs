// Stands in for the maker's Automata.BehaviourTrees library: ForceAiBidTutorialObjective.cs imports this namespace but calls nothing of it, so it only has to exist.
namespace Automata.BehaviourTrees
{
	internal static class NamespaceAnchor
	{
	}
}
