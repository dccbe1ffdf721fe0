// Stands in for the I2 Localization package: Building.cs and PlayersInfoUIPanel.cs import this namespace but call nothing of it, so it only has to exist.
namespace I2.Loc
{
	internal static class NamespaceAnchor
	{
	}
}
