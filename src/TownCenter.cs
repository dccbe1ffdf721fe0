/*
 * Opens this town center's building panel on its contracts or advancement module, and keeps its
 * ambiance sound matched to the settlement's tier and type. The sound is set once the world is
 * late-ready, and set again whenever a settlement-advancement-completed event arrives for this
 * building's settlement. The event receiver registered at that point is removed on destroy. The
 * advancement module is validated here: it is allowed only while the local player owns the permit
 * for the building's region and the settlement is advancing.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
	public class TownCenter : BuildingBehaviour, ILateWorldReadyListener, IBuildingPanelModuleValidator
	{
		public void OpenBuildingPanelContractsTab()
		{
			BuildingPanelHelper.OpenBuildingPanel(this.building, this.contractsModule);
		}

		public void OpenBuildingPanelAdvancementTab()
		{
			// This is the same check the panel applies to the advancement module, so the tab stays
			// closed unless the advancement is local and running.
			if (this.ValidateModule(this.advancementModule))
			{
				BuildingPanelHelper.OpenBuildingPanel(this.building, this.advancementModule);
			}
		}

		public void OnLateWorldBecameReady(bool isLoadedFromSavegame)
		{
			this.UpdateAmbianceSound();
			ManagerBehaviour<EventDispatcher>.instance.AddReceiver<SettlementAdvancementCompletedEvent>(this, new Action<SettlementAdvancementCompletedEvent>(this.OnSettlementAdvanced));
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<EventDispatcher>.instance != null)
			{
				ManagerBehaviour<EventDispatcher>.instance.RemoveReceiver<SettlementAdvancementCompletedEvent>(this);
			}
		}

		private void OnSettlementAdvanced(SettlementAdvancementCompletedEvent e)
		{
			if (e.settlementAdvancement.settlement == this.settlement)
			{
				this.UpdateAmbianceSound();
			}
		}

		private void UpdateAmbianceSound()
		{
			this.ambianceSoundAudioSource.audioEvent = this.settlement.tier.GetAmbianceSound(this.settlement.type);
		}

		public bool IsValidatorForModule(BuildingPanelModule module)
		{
			return module == this.advancementModule;
		}

		public bool ValidateModule(BuildingPanelModule module)
		{
			return ManagerBehaviour<PermitManager>.instance.GetPermitOwner(this.building.region, null) == Player.localPlayer && this.settlement.advancement.isAdvancing;
		}

		[GameDataObjectProperty(typeof(BuildingPanelModule), null)]
		public BuildingPanelModule contractsModule;

		[GameDataObjectProperty(typeof(BuildingPanelModule), null)]
		public BuildingPanelModule advancementModule;

		[FormerlySerializedAs("audioSource")]
		public ProximityBasedAudioSource ambianceSoundAudioSource;
	}

}
