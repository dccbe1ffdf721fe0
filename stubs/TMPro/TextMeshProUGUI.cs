// Stands in for TextMesh Pro's TextMeshProUGUI: the TMP_Text placed on a UI canvas.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
