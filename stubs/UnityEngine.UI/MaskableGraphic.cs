// Stands in for the Unity engine's MaskableGraphic: a Graphic that a mask may clip (nothing is drawn here).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
