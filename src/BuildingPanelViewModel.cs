using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// The panel of one building.
	/// </summary>
	public class BuildingPanelViewModel : MonoBehaviour
	{
		private Building _building;

		/// <summary>
		/// The building set, else that of the context the panel was opened for (so it is known as
		/// the panel opens, before Start).
		/// </summary>
		public Building building
		{
			get { return _building ? _building : GetComponent<ContextBasedUI>()?.context?.GetComponent<Building>(); }
			set { _building = value; }
		}

		private readonly Dictionary<BuildingPanelModule, BuildingPanelModule> _modules = new Dictionary<BuildingPanelModule, BuildingPanelModule>();

		/// <summary>
		/// A panel opened for a building shows it, with the module its opener asked for.
		/// </summary>
		private void Start()
		{
			GameObject context = GetComponent<ContextBasedUI>()?.context;
			if (!context)
			{
				return;
			}
			building = context.GetComponent<Building>();
			OpenContextBasedUIOnClick opener = context.GetComponent<OpenContextBasedUIOnClick>();
			if (opener && opener.selectedModule)
			{
				SelectModule(opener.selectedModule);
			}
		}

		/// <summary>
		/// A tab row's click: the player opens the module.
		/// </summary>
		public void SelectTab(BuildingPanelModule module)
		{
			SelectModule(module, true);
		}

		/// <summary>
		/// Shows the module's content in the panel, made on first use, and hides the other modules;
		/// userSelected when the player picked it.
		/// </summary>
		public BuildingPanelModule SelectModule(BuildingPanelModule module, bool userSelected = false)
		{
			if (!_modules.TryGetValue(module, out BuildingPanelModule content))
			{
				content = Instantiate(module, transform);
				_modules.Add(module, content);
			}

			foreach (BuildingPanelModule shown in _modules.Values)
			{
				shown.gameObject.SetActive(shown == content);
			}

			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new BuildingModuleOpenEvent(this, module, userSelected));
			return content;
		}

		/// <summary>
		/// The tabs of the building: the game's modules whose rules pick it and which its validators
		/// accept, in their UI order.
		/// </summary>
		public List<BuildingPanelModule> modules
		{
			get
			{
				if (!building)
				{
					return new List<BuildingPanelModule>();
				}
				IBuildingPanelModuleValidator[] validators = building.GetComponents<IBuildingPanelModuleValidator>();
				return GameData.instance.GetAssets<BuildingPanelModule>()
					.Where(module => module.Picks(building) && validators.All(validator => !validator.IsValidatorForModule(module) || validator.ValidateModule(module)))
					.OrderBy(module => module.uiOrder).ToList();
			}
		}
	}
}
