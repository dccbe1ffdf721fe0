using System;
using SVGImporter;

namespace BelnoTor
{
	/// <summary>
	/// An icon given by game data; the value stands for the icon wherever it is read.
	/// </summary>
	[Serializable]
	public class ThemedSVGAsset
	{
		public SVGAsset value;

		public ThemedSVGAsset(SVGAsset value)
		{
			this.value = value;
		}

		public static implicit operator SVGAsset(ThemedSVGAsset themed)
		{
			return (themed != null) ? themed.value : null;
		}
	}
}
