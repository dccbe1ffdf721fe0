using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Highlight around a building, e.g. while modules are built for it.
	/// </summary>
	public class BuildingOutline : BuildingBehaviour
	{
		public GameObject highlight;

		public bool isHighlighted { get; private set; }

		public void ToggleHighlight(bool value)
		{
			this.isHighlighted = value;
			if (this.highlight != null)
			{
				this.highlight.SetActive(value);
			}
		}

		/// <summary>
		/// Sent by Building.Create to its context object; a module built for this building takes
		/// on its highlight.
		/// </summary>
		public void OnBuildingCreatedInContext(Building created)
		{
			if (created.outline)
			{
				created.outline.ToggleHighlight(this.isHighlighted);
			}
		}
	}
}
