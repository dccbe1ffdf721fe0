// Stands in for the SVG importer's SVGImage: a UI graphic that shows an SVGAsset in its colour.
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
	public class SVGImage : MaskableGraphic
	{
	}
}
