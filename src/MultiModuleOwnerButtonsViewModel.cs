using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The buttons of a building panel that add a module to the building, one per module prefab.
	/// </summary>
	public class MultiModuleOwnerButtonsViewModel : MonoBehaviour
	{
		/// <summary>
		/// The data of one button: the module prefab it adds.
		/// </summary>
		public class ModulePrefabViewModel
		{
			public Building prefab { get; }

			public ModulePrefabViewModel(Building prefab)
			{
				this.prefab = prefab;
			}
		}
	}
}
