// Stands in for the maker's Wallet library: BuySharesTutorialObjectiveTarget.cs imports this namespace but calls nothing of it, so it only has to exist.
namespace Wallet
{
	internal static class NamespaceAnchor
	{
	}
}
