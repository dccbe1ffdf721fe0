using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor
{
	/// <summary>
	/// The research tab of the headquarters: a button for each technology of the game data, which
	/// starts researching it with the local player's money.
	/// </summary>
	public class ResearchPanelViewModel : MonoBehaviour
	{
		private readonly List<TechTreeUnlock> _shown = new List<TechTreeUnlock>();

		public ITechTreeAgent techTree => Player.localPlayer.techTree;

		/// <summary>
		/// The buttons are made when the tab first opens, once the game data has loaded.
		/// </summary>
		private void OnEnable()
		{
			foreach (TechTreeUnlock unlock in GameData.instance.GetAssets<TechTreeUnlock>())
			{
				if (_shown.Contains(unlock))
				{
					continue;
				}
				_shown.Add(unlock);
				var item = new GameObject(unlock.name, typeof(Button));
				item.transform.SetParent(transform, false);
				item.GetComponent<Button>().onClick.AddListener(() => StartResearch(unlock));
			}
		}

		public void StartResearch(TechTreeUnlock unlock)
		{
			ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new UnlockSelectEvent(unlock));
			techTree.research.ResearchUnlock(unlock);
		}
	}
}
