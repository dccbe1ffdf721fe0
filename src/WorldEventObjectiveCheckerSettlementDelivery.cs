using System;

namespace BelnoTor
{
	/// <summary>
	/// Counts what the actor puts into the objective's target building for each product target
	/// while the event runs; after loading a savegame it watches the building again on first use.
	/// </summary>
	[SavegameSpecialSerialized]
	public class WorldEventObjectiveCheckerSettlementDelivery : WorldEventObjectiveChecker, IDisposable
	{
		[SavegameSerialized]
		private int[] _delivered;

		private SettlementDeliveryDynamicEventObjective _objective;
		private IProductStorage _storage;

		public override void Begin(DynamicWorldEvent dynamicEvent, IActor actor)
		{
			base.Begin(dynamicEvent, actor);
			_delivered = new int[((SettlementDeliveryDynamicEventObjective)dynamicEvent.dynamicData.objective).productTargets.Length];
			Watch(dynamicEvent);
		}

		private void Watch(DynamicWorldEvent dynamicEvent)
		{
			if (_objective != null)
			{
				return;
			}
			_objective = (SettlementDeliveryDynamicEventObjective)dynamicEvent.dynamicData.objective;
			Building target = _objective.GetTargetBuilding(dynamicEvent);
			_storage = target ? target.storage : null;
			if (_storage != null)
			{
				_storage.onPut += OnPut;
			}
		}

		private void OnPut(ProductDefinition product, int amount, IActor putter)
		{
			if (putter != actor || !_objective.FilterProduct(product, out ObjectiveProductTarget target))
			{
				return;
			}
			_delivered[Array.IndexOf(_objective.productTargets, target)] += amount;
		}

		/// <summary>
		/// What is still to deliver of the target the product belongs to; 0 for other products.
		/// </summary>
		public int NeededProductAmount(DynamicWorldEvent dynamicEvent, ProductDefinition definition)
		{
			Watch(dynamicEvent);
			if (!_objective.FilterProduct(definition, out ObjectiveProductTarget target))
			{
				return 0;
			}
			return Math.Max(0, target.amount - _delivered[Array.IndexOf(_objective.productTargets, target)]);
		}

		public override bool IsCompleted(DynamicWorldEvent dynamicEvent)
		{
			Watch(dynamicEvent);
			for (int i = 0; i < _objective.productTargets.Length; i++)
			{
				if (_delivered[i] < _objective.productTargets[i].amount)
				{
					return false;
				}
			}
			return true;
		}

		public void Dispose()
		{
			if (_storage != null)
			{
				_storage.onPut -= OnPut;
				_storage = null;
			}
		}
	}
}
