using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Icon over a settlement building that shows what the settlement asks for; contextBuilding is
	/// the building the icon belongs to.
	/// </summary>
	public class SettlementActionIcon : MonoBehaviour
	{
		public Building contextBuilding;

		public ProductDefinition shownProduct { get; private set; }

		public bool isVisible
		{
			get
			{
				return gameObject.activeSelf;
			}
			set
			{
				gameObject.SetActive(value);
			}
		}

		public void ShowIcon(ProductDefinition product)
		{
			shownProduct = product;
		}
	}
}
