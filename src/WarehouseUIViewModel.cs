using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The warehouse panel's view model: the groups of its dispatch list.
	/// </summary>
	public class WarehouseUIViewModel : MonoBehaviour
	{
		public List<WarehouseDispatchCategoryViewModel> dispatchCategories { get; } = new List<WarehouseDispatchCategoryViewModel>();
	}
}
