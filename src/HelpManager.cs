/*
 * Decides which help entries appear and tracks which have been dismissed. When the world becomes
 * ready, and again whenever the help-type option changes, it loads all condition assets (or only
 * the critical category), keeps those CanShow accepts and subscribes them to the event dispatcher.
 * A firing condition calls TryShow. Closing the shown entry dismisses it for this save and queues
 * its conditions for unsubscription in the next Update. Per-save dismissals are stored in the
 * savegame; global ones are stored as PlayerPrefs keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	[SavegameManagerObject]
	public class HelpManager : ManagerBehaviour<HelpManager>, IWorldReadyListener
	{
		public HelpInfo activeInfo { get; private set; }

		public HelpInfo lastInfo { get; private set; }

		public event Action<HelpInfo, Dictionary<string, object>> onInfoShownEvent;

		public event Action onInfoHideEvent;

		public float LastHelpUnscaledTime { get; private set; }

		public void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			// Removing before adding keeps exactly one handler if the world becomes ready more
			// than once.
			GameOptions.GameOptionsApplied -= this.OnGameOptionsApplied;
			GameOptions.GameOptionsApplied += this.OnGameOptionsApplied;
			// A difficulty without spawnHelp forces the option to None, so Initialize subscribes
			// nothing.
			if (!ManagerBehaviour<GameParametersManager>.instance.difficulty.spawnHelp)
			{
				GameOptions.helpType = HelpType.None;
			}
			this.Initialize();
		}

		private void Initialize()
		{
			// Recorded so that OnGameOptionsApplied rebuilds only when the help type actually
			// changes.
			this.initializedHelpTypeOption = GameOptions.helpType;
			// Old subscriptions are dropped before the lists are cleared, because UnsubscribeAll
			// walks active.
			this.UnsubscribeAll();
			this.active.Clear();
			this.allConditions.Clear();
			if (this.initializedHelpTypeOption == HelpType.None)
			{
				return;
			}
			if (GameOptions.helpType == HelpType.Critical)
			{
				GameData.instance.GetAssets<HelpCondition>(this.criticalCategory, this.allConditions);
			}
			else
			{
				GameData.instance.GetAssets<HelpCondition>(this.allConditions);
			}
			// The filter runs only here. Entries dismissed later are taken out by DismissLocal
			// rather than by running the filter again.
			this.active.AddRange(System.Linq.Enumerable.Where(this.allConditions, (HelpCondition c) => this.CanShow(c)));
			foreach (HelpCondition helpCondition in this.active)
			{
				helpCondition.SubscribeToEvents(ManagerBehaviour<EventDispatcher>.instance);
			}
		}

		private void UnsubscribeAll()
		{
			// Skipped when no dispatcher instance exists.
			if (ManagerBehaviour<EventDispatcher>.instance)
			{
				foreach (HelpCondition helpCondition in this.active)
				{
					helpCondition.UnsubscribeFromEvents(ManagerBehaviour<EventDispatcher>.instance);
				}
			}
		}

		private void OnGameOptionsApplied()
		{
			if (this.initializedHelpTypeOption != GameOptions.helpType)
			{
				this.Initialize();
			}
		}

		public bool CanShow(HelpCondition condition)
		{
			// Passes when there is no module repository or the condition's modules contain the
			// current module, and its info is still showable.
			return (!CachedManagerBehaviour<GameModuleRepository>.instance || condition.modules.ArrayContains(CachedManagerBehaviour<GameModuleRepository>.instance.currentModule)) && this.CanShow(condition.info);
		}

		public bool CanShow(HelpInfo info)
		{
			// Nothing shows while a tutorial is active, after a dismissal in this save, or after a
			// global dismissal stored in PlayerPrefs.
			return !ManagerBehaviour<TutorialManager>.instance.isTutorialActive && !this.dismissed.Contains(info) && !PlayerPrefs.HasKey(this.GetInfoKey(info));
		}

		public string GetInfoKey(HelpInfo info)
		{
			// The key depends only on the guid; for example, a guid of abc gives Dismissed_abc.
			return "Dismissed_" + info.guid;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			this.UnsubscribeAll();
			GameOptions.GameOptionsApplied -= this.OnGameOptionsApplied;
		}

		private void Update()
		{
			// The tick is dispatched only while some condition is still active; TimePassCondition
			// subscribes to it.
			if (this.active.Count > 0)
			{
				ManagerBehaviour<EventDispatcher>.instance.DispatchEvent<HelpTickEvent>(default(HelpTickEvent));
			}
			// DismissLocal can run inside a dispatched event (HandleInternal, TryShow, Show,
			// CloseInfo), so unsubscribing is deferred to here instead of happening during
			// dispatch.
			while (this.UnsubscribeQueue.Count > 0)
			{
				HelpCondition helpCondition = this.UnsubscribeQueue.Dequeue();
				if (ManagerBehaviour<EventDispatcher>.instance)
				{
					helpCondition.UnsubscribeFromEvents(ManagerBehaviour<EventDispatcher>.instance);
				}
			}
		}

		public bool TryShow(HelpInfo info, Dictionary<string, object> arguments = null)
		{
			// Asking again for the entry already on screen reports false.
			if (this.activeInfo == info)
			{
				return false;
			}
			if (!this.CanShow(info))
			{
				return false;
			}
			this.Show(info, arguments);
			return true;
		}

		/// <summary>
		/// Unlike TryShow, this skips CanShow, so an entry shows even if it was dismissed earlier.
		/// </summary>
		public void Show(HelpInfo info, Dictionary<string, object> arguments = null)
		{
			if (this.activeInfo == info)
			{
				return;
			}
			if (this.activeInfo != null)
			{
				// Replacing an entry closes the old one first, which dismisses it locally and
				// fires onInfoHideEvent before the new one is announced.
				this.CloseInfo();
			}
			this.activeInfo = info;
			// Entries are copied because the caller's dictionary may be a pooled one that is
			// returned right after this call.
			this.arguments.Clear();
			if (arguments != null)
			{
				foreach (KeyValuePair<string, object> keyValuePair in arguments)
				{
					this.arguments.Add(keyValuePair.Key, keyValuePair.Value);
				}
			}
			if (this.onInfoShownEvent != null)
			{
				// Listeners receive the caller's dictionary, which may be null, not the copy.
				this.onInfoShownEvent(info, arguments);
			}
			// TimePassCondition measures minSecondsAfterLastHelp from this time.
			this.LastHelpUnscaledTime = Time.unscaledTime;
		}

		public void CloseInfo()
		{
			if (this.activeInfo)
			{
				// Closing always counts as a local dismissal, so the entry stays hidden for the
				// rest of this save and its conditions stop listening.
				this.DismissLocal(this.activeInfo);
				this.lastInfo = this.activeInfo;
				this.activeInfo = null;
				if (this.onInfoHideEvent != null)
				{
					this.onInfoHideEvent();
				}
			}
		}

		public void DismissLocal(HelpInfo helpInfo)
		{
			// Add returns false for an entry already dismissed, so its conditions are queued only
			// once.
			if (this.dismissed.Add(helpInfo))
			{
				foreach (HelpCondition helpCondition in this.active)
				{
					if (helpCondition.info == helpInfo)
					{
						this.UnsubscribeQueue.Enqueue(helpCondition);
					}
				}
				// Removing them from active now lowers the count that gates HelpTickEvent and
				// keeps UnsubscribeAll from handling them a second time.
				this.active.RemoveAll((HelpCondition c) => c.info == helpInfo);
			}
		}

		public void DismissGlobal(HelpInfo helpInfo)
		{
			if (!helpInfo)
			{
				return;
			}
			// Stored in PlayerPrefs, so the dismissal lasts across saves. Conditions stay
			// subscribed, but CanShow rejects the info from then on.
			PlayerPrefs.SetInt(this.GetInfoKey(helpInfo), 1);
			if (this.activeInfo == helpInfo)
			{
				this.CloseInfo();
			}
		}

		public void ResetAll()
		{
			// Clears both kinds of dismissal for the info of every loaded condition. Active is not
			// rebuilt here, so conditions already unsubscribed stay that way until the next
			// Initialize.
			foreach (HelpCondition helpCondition in this.allConditions)
			{
				string infoKey = this.GetInfoKey(helpCondition.info);
				if (PlayerPrefs.HasKey(infoKey))
				{
					PlayerPrefs.DeleteKey(infoKey);
				}
				this.dismissed.Remove(helpCondition.info);
			}
		}

		[GameDataObjectProperty(typeof(HelpCategory))]
		public HelpCategory criticalCategory;

		[GameDataObjectProperty(typeof(HelpInfo))]
		public HelpInfo aiControlledBuilding;

		/// <summary>
		/// Copy of the arguments for the entry currently shown, replaced on each Show.
		/// </summary>
		public readonly Dictionary<string, object> arguments = new Dictionary<string, object>();

		private readonly List<HelpCondition> allConditions = new List<HelpCondition>();

		private readonly List<HelpCondition> active = new List<HelpCondition>();

		[SavegameSerialized]
		private HelpManager.HelpInfoHashSet dismissed = new HelpManager.HelpInfoHashSet();

		private readonly Queue<HelpCondition> UnsubscribeQueue = new Queue<HelpCondition>();

		private HelpType initializedHelpTypeOption;
		/// <summary>
		/// Writes each entry by asset name and looks it up by name again on load.
		/// DeserializeElement returns false when no asset has that name.
		/// </summary>
		[SavegameSpecialSerialized]
		public class HelpInfoHashSet : SavegameHashSet<HelpInfo>
		{
			public override void SerializeElement(System.IO.BinaryWriter writer, HelpInfo element)
			{
				writer.Write(element.name);
			}

			public override bool DeserializeElement(System.IO.BinaryReader reader, out HelpInfo helpInfo)
			{
				return GameData.instance.TryGetAsset<HelpInfo>(reader.ReadString(), out helpInfo);
			}
		}
	}
}
