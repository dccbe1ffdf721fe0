// PlacePathTutorialObjective.cs imports this namespace of the game but uses nothing of it, so it only has to exist.
namespace BelnoTor.InfoOverlay.Traders
{
	internal static class NamespaceAnchor
	{
	}
}
