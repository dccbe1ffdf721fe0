/*
 * Drives the end-of-scenario panel. When the world becomes ready, Activate is subscribed to the
 * ScenarioManager's fail and complete events. Activate opens the fullscreen panel and rebuilds
 * objectiveCategories, grouping each objective's display entry under its category. The read-only
 * properties read live values from the scenario and time managers on each access. The remaining
 * public methods back the panel's buttons: return to the main menu, keep playing, or open a
 * Twitter or Discord link.
 */
using SVGImporter;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor.ScenarioEndPanel
{
	[LocalizedType]
	public class ScenarioEndUIViewModel : MonoBehaviour, IWorldReadyListener
	{
		[System.Serializable]
		[LocalizedType]
		public class Localizations
		{
			public string doneIn;
			public string notCompleted;
		}

		[NonLocalizedField]
		public Localizations localizations;

		[NonLocalizedField]
		public GeneralLocalizations generalLocalizations;

		public List<ScenarioCategoryUIView> objectiveCategories = new List<ScenarioCategoryUIView>();

		public string twitterMessage;
		[SerializeField][NonLocalizedField] private string twitterUrlFormat;
		[SerializeField][NonLocalizedField] private string discordUrl;

		public GameObject scenarioPanel;

		public bool completedScenario
		{
			get { return ManagerBehaviour<ScenarioManager>.instance.hasScenarioCompleted; }
		}

		public bool failedScenario
		{
			get { return ManagerBehaviour<ScenarioManager>.instance.hasScenarioFailed; }
		}

		public int score
		{
			get { return ManagerBehaviour<ScenarioManager>.instance.GetFinalScore(); }
		}

		public string scenarioName
		{
			get { return ManagerBehaviour<ScenarioManager>.instance.scenario.scenarioParameters.scenarioName; }
		}

		public string gameTime
		{
			get
			{
				// Counts the days up to today into an empty GamePeriod and formats it with ", "
				// between the parts.
				var time = new GamePeriod();
				time = time.AddDays(ManagerBehaviour<TimeManager>.instance.today.CountDays());
				return time.ToString(generalLocalizations, ", ");
			}
		}

		public bool cheated
		{
			get { return ManagerBehaviour<ScenarioManager>.instance.usedCheats; }
		}

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			ManagerBehaviour<ScenarioManager>.instance.OnScenarioFailEvent += Activate;
			ManagerBehaviour<ScenarioManager>.instance.OnScenarioCompleteEvent += Activate;
		}

		public void Activate()
		{
			ManagerBehaviour<FullscreenPanelManager>.instance.OpenPanel("ScenarioEnd");

			ScenarioManager manager = ManagerBehaviour<ScenarioManager>.instance;
			// Clearing first makes each activation rebuild the list rather than add to it.
			objectiveCategories.Clear();
			for (int i = 0; i < manager.ObjectivesCount; i++)
			{
				ScenarioCategory cat = manager.GetObjectiveCategory(i);
				// The empty slot of a pair that misses a side has no category and is left out.
				if (cat == null)
				{
					continue;
				}

				// Objectives are grouped by category reference, in index order. For example, if
				// objectives 0 and 2 share category A, they become one entry whose elements hold 0
				// and then 2.
				ScenarioCategoryUIView entry = objectiveCategories.FirstOrDefault(c => c.category == cat);
				if (entry == null)
				{
					entry = new ScenarioCategoryUIView()
					{
						category = cat,
						name = cat.categoryName
					};

					objectiveCategories.Add(entry);
				}

				bool completed = manager.IsCompleted(i);

				// Formatted for every objective, but shown only when the objective is completed.
				string completionTime = new GamePeriod(manager.GetCompletionTime(i)).ToString(generalLocalizations, ", ");

				entry.elements.Add(new ScenarioComponentEntryUIView()
				{
					completed = completed,
					constraintProgress = manager.GetConstraintProgress(i),
					progress = manager.GetProgress(i),
					status = manager.GetObjectiveStatus(i),
					constraintStatus = completed ? string.Format(localizations.doneIn, completionTime) : localizations.notCompleted,
					icon = manager.GetIcon(i),
					description = manager.GetObjectiveDescription(i),
				});
			}
		}

		public void ReturnToMainMenu()
		{
			CachedManagerBehaviour<MainMenu>.instance.ReturnToMainMenuImmediately(null);
		}

		public void KeepPlaying()
		{
			ManagerBehaviour<FullscreenPanelManager>.instance.ClosePanel();
			// Besides closing the fullscreen panel, the scenario panel object itself is hidden.
			scenarioPanel.SetActive(false);
		}

		public void ToTwitter()
		{
			string url;

			try
			{
				// twitterMessage gets the scenario name as {0} and the game time as {1}. The
				// result is URL-escaped and then put into twitterUrlFormat.
				url = string.Format(twitterUrlFormat, WWW.EscapeURL(string.Format(twitterMessage, scenarioName, gameTime)));
			}
			catch
			{
				// Any exception while formatting falls back to the unformatted URL format string.
				url = twitterUrlFormat;
			}

			// An empty or null result opens nothing.
			if (string.IsNullOrEmpty(url))
				return;

			Application.OpenURL(url);
		}

		public void ToDiscord()
		{
			if (string.IsNullOrEmpty(discordUrl))
				return;

			Application.OpenURL(discordUrl);
		}
	}
}
