using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Highlight of the tiles a building serves, shown or hidden on demand.
	/// </summary>
	public class TileHighlight : BuildingBehaviour
	{
		public GameObject highlight;

		public bool visible { get; private set; }

		public void ShowTilehighlight()
		{
			SetVisible(true);
		}

		public void HideTilehighlight()
		{
			SetVisible(false);
		}

		private void SetVisible(bool value)
		{
			visible = value;
			if (highlight)
			{
				highlight.SetActive(value);
			}
		}
	}
}
