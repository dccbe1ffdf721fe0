// Stands in for the maker's Eco.Economy library: SettlementBase.cs and SettlementBuildingCollection.cs import this namespace but call nothing of it, so it only has to exist.
namespace Eco.Economy
{
	internal static class NamespaceAnchor
	{
	}
}
