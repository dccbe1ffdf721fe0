/*
 * Drives the seasons from the game calendar. At startup each month is mapped to a season. On every
 * day start the active season counts down, ends once its days are gone, and on a later day with no
 * active season the mapped season for that date starts. Starting raises an optional world event
 * and the start event, and ending raises the end event. One post-processing volume fades the
 * current season in while a second fades the previous one out a step per day. The active state and
 * fade are saved, so a loaded game resumes mid-season.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace BelnoTor
{
	
	[SavegameManagerObject]
	public class SeasonManager : ManagerBehaviour<SeasonManager>, ILateWorldReadyListener
	{
		public event Action<SeasonManager.SeasonState> onSeasonStartEvent;

		public event Action<SeasonDefinition> onSeasonEndEvent;

		public SeasonDefinition activeSeason
		{
			get
			{
				SeasonManager.SeasonState activeSeasonState = this._activeSeasonState;
				if (activeSeasonState == null)
				{
					return null;
				}
				return activeSeasonState.season;
			}
		}
		/// <summary>
		/// Fraction of the active season already gone. For example, duration 90 with 30 days
		/// remaining gives 1 - 30/90 ≈ 0.67. With no season it is 0, and a season with no duration
		/// reads as 1.
		/// </summary>
		public float seasonPercent
		{
			get
			{
				if (this.activeSeason == null)
				{
					return 0f;
				}
				if (this._activeSeasonState.duration <= 0f)
				{
					return 1f;
				}
				return 1f - this._activeSeasonState.daysRemaining / this._activeSeasonState.duration;
			}
		}

		protected override void InitializeSingletonInstance()
		{
			GameData.instance.GetAssets<SeasonDefinition>(this._seasons);
			this.BuildSeasonMap();
			base.InitializeSingletonInstance();
		}

		/// <summary>
		/// Index month-1 gets the season covering that month, with months counted from 1. A
		/// wrapping season with start 11 and end 3 covers month 11 and later plus months 1 and 2.
		/// Where seasons overlap, the one later in _seasons wins. Uncovered months stay null, and a
		/// season whose start equals its end covers no month.
		/// </summary>
		private void BuildSeasonMap()
		{
			foreach (SeasonDefinition seasonDefinition in this._seasons)
			{
				for (int i = 1; i <= this.seasonMap.Length; i++)
				{
					int monthIndex = i - 1;
					if (seasonDefinition.endMonth < seasonDefinition.startMonth)
					{
						if (i >= seasonDefinition.startMonth || i < seasonDefinition.endMonth)
						{
							this.seasonMap[monthIndex] = seasonDefinition;
						}
					}
					else if (i >= seasonDefinition.startMonth && i < seasonDefinition.endMonth)
					{
						this.seasonMap[monthIndex] = seasonDefinition;
					}
				}
			}
		}

		public void OnLateWorldBecameReady(bool isLoadedFromSavegame)
		{
			GameOptions.GameOptionsApplied += this.OnGameOptionsApply;
			this.UpdatePostProcessing();
			ManagerBehaviour<TimeManager>.instance.onDayStart += this.OnDayStart;
			if (this._activeSeasonState == null)
			{
				SeasonDefinition activeSeason = this.GetActiveSeason(ManagerBehaviour<TimeManager>.instance.today);
				if (activeSeason)
				{
					this.SetActiveSeason(activeSeason, this.GetDaysRemaining(activeSeason, ManagerBehaviour<TimeManager>.instance.today), this.GetTotalDuration(activeSeason));
					return;
				}
			}
			else
			{
				this.UpdateCurrentSeasonEffects(this._activeSeasonState);
			}
		}

		private void OnGameOptionsApply()
		{
			this.UpdatePostProcessing();
		}

		private void UpdatePostProcessing()
		{
			if (this.seasonVolumeLast)
			{
				this.seasonVolumeLast.enabled = GameOptions.seasons;
			}
			if (this.seasonVolumeCurrent)
			{
				this.seasonVolumeCurrent.enabled = GameOptions.seasons;
			}
		}

		/// <summary>
		/// An active season with positive duration loses one day per call. On a day when its count
		/// is already zero it ends instead, and the next season starts on the following day through
		/// the else branch. A state with zero or negative duration is left untouched. The previous
		/// season's fade steps on every call.
		/// </summary>
		private void OnDayStart(GameDate date)
		{
			if (this._activeSeasonState != null)
			{
				if (this._activeSeasonState.duration > 0f)
				{
					if (this._activeSeasonState.daysRemaining > 0f)
					{
						this._activeSeasonState.daysRemaining -= 1f;
						this.UpdateCurrentSeasonEffects(this._activeSeasonState);
					}
					else
					{
						this.EndSeason();
					}
				}
			}
			else
			{
				SeasonDefinition activeSeason = this.GetActiveSeason(date);
				if (activeSeason)
				{
					this.SetActiveSeason(activeSeason, this.GetDaysRemaining(activeSeason, date), this.GetTotalDuration(activeSeason));
				}
			}
			this.BlendPostProcessing();
		}

		/// <summary>
		/// With a blend of 20, the fade goes from 20 to 19 on the very day the season ends, giving
		/// weight 0.95. It reaches 0 on the twentieth call, which releases the old season and its
		/// profile.
		/// </summary>
		private void BlendPostProcessing()
		{
			if (this._lastSeason)
			{
				int blendDuration = this.GetBlendDuration(this._lastSeason);
				this._lastSeasonFade = Mathf.Max(this._lastSeasonFade -= 1f, 0f);
				float weight = this._lastSeasonFade / (float)blendDuration;
				this.seasonVolumeLast.weight = weight;
				if (this._lastSeasonFade <= 0f)
				{
					this._lastSeason = null;
					this.seasonVolumeLast.sharedProfile = null;
				}
			}
		}

		/// <summary>
		/// The fade-in runs over the first blend-length days. For duration 90, blend 20 and 85 days
		/// remaining, 85 &gt; 70, so the weight is (90-85)/20 = 0.25. From 70 days remaining onward
		/// the weight stays at 1.
		/// </summary>
		private void UpdateCurrentSeasonEffects(SeasonManager.SeasonState state)
		{
			if (state.season == null)
			{
				return;
			}
			this.seasonVolumeCurrent.sharedProfile = state.season.postProcessProfile;
			int blendDuration = this.GetBlendDuration(state.season);
			if (state.daysRemaining > state.duration - blendDuration)
			{
				float weight = (state.duration - state.daysRemaining) / (float)blendDuration;
				this.seasonVolumeCurrent.weight = weight;
				return;
			}
			this.seasonVolumeCurrent.weight = 1f;
		}

		private void OnSeasonStart(SeasonManager.SeasonState state)
		{
			this.SpawnSeasonEvent(state);
			this.UpdateCurrentSeasonEffects(this._activeSeasonState);
			Action<SeasonManager.SeasonState> action = this.onSeasonStartEvent;
			if (action == null)
			{
				return;
			}
			action(state);
		}

		/// <summary>
		/// No event is raised when the season has none or when the difficulty's event chance
		/// modifier is about zero. Otherwise the event is forced onto the local player's world
		/// events for the rounded days left.
		/// </summary>
		private void SpawnSeasonEvent(SeasonManager.SeasonState state)
		{
			if (state.season.seasonEvent == null)
			{
				return;
			}
			if (Mathf.Approximately(ManagerBehaviour<GameParametersManager>.instance.difficulty.eventChanceModifier, 0f))
			{
				return;
			}
			WorldEventCreationParams fromPool = WorldEventCreationParams.GetFromPool();
			fromPool.duration = Mathf.RoundToInt(state.daysRemaining);
			fromPool.difficulty = 0;
			fromPool.forceEvent = true;
			ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent(state.season.seasonEvent, Player.localPlayer.worldEvents, fromPool, null);
		}

		/// <summary>
		/// The ending season's profile moves to the second volume at full weight with a fade
		/// counter equal to its blend length, and the current volume is emptied.
		/// </summary>
		private void OnSeasonEnd(SeasonDefinition season)
		{
			this.seasonVolumeCurrent.sharedProfile = null;
			this.seasonVolumeCurrent.weight = 0f;
			this._lastSeason = season;
			this._lastSeasonFade = this.GetBlendDuration(season);
			this.seasonVolumeLast.sharedProfile = season.postProcessProfile;
			this.seasonVolumeLast.weight = 1f;
			Action<SeasonDefinition> action = this.onSeasonEndEvent;
			if (action == null)
			{
				return;
			}
			action(season);
		}

		private bool EndSeason()
		{
			if (this._activeSeasonState != null)
			{
				this.OnSeasonEnd(this._activeSeasonState.season);
				this._activeSeasonState = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false and does nothing when this season is already active, so no restart and no
		/// repeated events. Otherwise the running season ends first, which starts its fade-out, and
		/// the new state is stored before OnSeasonStart reads it.
		/// </summary>
		private bool SetActiveSeason(SeasonDefinition season, int daysRemaining, int duration)
		{
			if (this._activeSeasonState == null || this._activeSeasonState.season != season)
			{
				this.EndSeason();
				this._activeSeasonState = new SeasonManager.SeasonState
				{
					daysRemaining = daysRemaining,
					duration = duration,
					season = season
				};
				this.OnSeasonStart(this._activeSeasonState);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Counts from today to the start of endMonth. In a wrapping season, a month at or after
		/// startMonth counts through year end. For example, start 11, end 3 in month 12 gives
		/// (MONTHS_PER_YEAR - 12 + 3) months of days minus today's day.
		/// </summary>
		private int GetDaysRemaining(SeasonDefinition season, GameDate today)
		{
			if (season.endMonth < season.startMonth)
			{
				if (today.Month >= season.startMonth)
				{
					return (GameDate.MONTHS_PER_YEAR - today.Month + season.endMonth) * GameDate.DAYS_PER_MONTH - today.Day;
				}
				return (season.endMonth - today.Month) * GameDate.DAYS_PER_MONTH - today.Day;
			}
			else
			{
				return (season.endMonth - today.Month) * GameDate.DAYS_PER_MONTH - today.Day;
			}
		}

		/// <summary>
		/// Capped at half the season. A 30-day season therefore blends over min(15, 20) = 15 days
		/// with the default seasonBlendDays.
		/// </summary>
		private int GetBlendDuration(SeasonDefinition season)
		{
			return Mathf.Min(this.GetTotalDuration(season) / 2, this.seasonBlendDays);
		}

		private int GetTotalDuration(SeasonDefinition season)
		{
			if (season.endMonth < season.startMonth)
			{
				return (GameDate.MONTHS_PER_YEAR - season.startMonth + season.endMonth) * GameDate.DAYS_PER_MONTH;
			}
			return (season.endMonth - season.startMonth) * GameDate.DAYS_PER_MONTH;
		}

		private SeasonDefinition GetActiveSeason(GameDate date)
		{
			return this.seasonMap[Mathf.Clamp(date.Month - 1, 0, this.seasonMap.Length - 1)];
		}

		public PostProcessVolume seasonVolumeCurrent;

		public PostProcessVolume seasonVolumeLast;

		public SnowController snowController;

		public int seasonBlendDays = 20;

		private List<SeasonDefinition> _seasons = new List<SeasonDefinition>();

		private SeasonDefinition[] seasonMap = new SeasonDefinition[GameDate.MONTHS_PER_YEAR];

		/// <summary>
		/// Saved so a loaded world carries on the current countdown instead of restarting the
		/// season.
		/// </summary>
		[SavegameSerialized]
		private SeasonManager.SeasonState _activeSeasonState;

		[SavegameSerialized]
		private SeasonDefinition _lastSeason;

		[SavegameSerialized]
		private float _lastSeasonFade;

		[SavegameSpecialSerialized]
		public class SeasonState
		{
			[SavegameSerialized]
			public SeasonDefinition season;

			[SavegameSerialized]
			public float daysRemaining;

			[SavegameSerialized]
			public float duration;
		}
	}
}
