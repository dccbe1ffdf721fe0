// Stands in for the maker's Eco.PropertySystem library: SettlementBuildingCollection.cs imports this namespace but calls nothing of it, so it only has to exist.
namespace Eco.PropertySystem
{
	internal static class NamespaceAnchor
	{
	}
}
