using System.Collections.Generic;
using Achievements;
using UnityEngine;
using UnityEngine.UI;

namespace BelnoTor.Host
{
	/// <summary>
	/// The game scene's achievements (data/Achievements, held by the AchievementManager and their
	/// progress logger), the map's labels button and the staging of a campaign of data/Campaigns.
	/// </summary>
	public static class CampaignUi
	{
		public static void Build(GameObject managers)
		{
			Achievement[] achievements = Resources.LoadAll<Achievement>("Achievements");
			managers.GetComponent<AchievementManager>().achievements.AddRange(achievements);
			new GameObject("AchievementsProgressLogger").AddComponent<AchievementsProgressLogger>().achievements = new List<Achievement>(achievements);
			MapObjectLabels labels = new GameObject("MapObjectLabels").AddComponent<MapObjectLabels>();
			var cycle = new GameObject("CycleMode").AddComponent<Button>();
			cycle.transform.SetParent(labels.transform, false);
			cycle.onClick.AddListener(labels.CycleMode);
		}

		/// <summary>
		/// Turns the assistant on with the campaign data/Campaigns/NAME.json, as the new game screen
		/// does with the module's campaign; false when there is none.
		/// </summary>
		public static bool StageCampaign(WorldParameters world, string name)
		{
			world.campaign = Resources.Load<CampaignConfig>("Campaigns/" + name);
			world.assistant = world.campaign != null;
			return world.assistant;
		}
	}
}
