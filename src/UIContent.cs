using SVGImporter;

namespace BelnoTor
{
	/// <summary>
	/// What a list entry shows: its text, icon and tooltip.
	/// </summary>
	public class UIContent
	{
		public string text;
		public SVGAsset icon;
		public string tooltip;

		public UIContent(string text, SVGAsset icon, string tooltip)
		{
			this.text = text;
			this.icon = icon;
			this.tooltip = tooltip;
		}
	}
}
