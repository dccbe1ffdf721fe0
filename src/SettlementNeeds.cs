using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Supplies the settlement's needs from its shops: at each day's end the residents take from the
	/// shops' stock of every product they sell, and the products taken let the settlement grow and
	/// build the houses its desired population needs. A settlement that doesn't grow for
	/// daysUnsuppliedBeforeDecline days in a row loses a house. A settlement whose town was never
	/// laid out (a played scenario's world skips the initial build) has no shops and no houses, and
	/// is left as it is.
	/// </summary>
	[SavegameEntityComponent]
	public class SettlementNeeds : SettlementBehaviour, ISettlementNeedsFulfiller
	{
		/// <summary>
		/// Units of each sold product a resident takes a day, e.g. 0.05 gives 10 a day for 200 people.
		/// </summary>
		public float consumptionPerResident = 0.05f;

		public int daysUnsuppliedBeforeDecline = 180;

		[SavegameSerialized]
		private int _daysUnsupplied;

		public override void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			base.OnWorldBecameReady(isLoadedFromSavegame);
			ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
			}
		}

		private void OnDayEnd(GameDate date)
		{
			if (settlement.isDead || !settlement.region.regionalBuilding)
			{
				return;
			}
			var consumed = new Dictionary<ProductDefinition, int>();
			int wanted = Mathf.CeilToInt(settlement.population * consumptionPerResident);
			foreach (Shop shop in settlement.buildings.shops)
			{
				foreach (ProductDefinition product in shop.sold)
				{
					consumed.TryGetValue(product, out int taken);
					taken += shop.storage.Pull(product, wanted - taken);
					if (taken > 0)
					{
						consumed[product] = taken;
					}
				}
			}
			settlement.growth.TryGrow(consumed);
			_daysUnsupplied = settlement.growth.IsGrowing() ? 0 : _daysUnsupplied + 1;
			if (_daysUnsupplied >= daysUnsuppliedBeforeDecline)
			{
				_daysUnsupplied = 0;
				LoseHouse();
				return;
			}
			int neededHouses = GetComponent<SettlementGrowth>().GetNeededResidentialBuildings();
			if (neededHouses > 0 && settlement.buildingQueue.pendingRequestCount == 0)
			{
				settlement.urbanPlanner.ExpandUrbanArea(neededHouses);
			}
		}

		/// <summary>
		/// The last living house built dies, taking its residents with it; with none left, the
		/// residents who had no house leave.
		/// </summary>
		private void LoseHouse()
		{
			List<ResidentialBuilding> houses = settlement.buildings.houses;
			for (int i = houses.Count - 1; i >= 0; i--)
			{
				if (!houses[i].isDead)
				{
					houses[i].Kill();
					return;
				}
			}
			settlement.growth.ChangePopulation(-settlement.population);
		}
	}
}
