/*
 * Treats a product generation objective as met when every product target is reached. For each
 * target it counts what all of the actor's recipe users produced of the products its filter
 * accepts, between the event's start date and today.
 */
namespace BelnoTor
{
	/// <summary>
	/// Counts what the actor's buildings have made of each product target since the event began.
	/// </summary>
	[SavegameSpecialSerialized]
	public class WorldEventObjectiveCheckerProductGeneration : WorldEventObjectiveChecker
	{
		public int GetGeneratedProduct(DynamicWorldEvent dynamicEvent, ObjectiveProductTarget target)
		{
			GameDate today = ManagerBehaviour<TimeManager>.instance.today;
			int generated = 0;
			foreach (RecipeUser recipeUser in actor.buildings.recipeUsers)
			{
				// Sums over recipe users and accepted products, e.g. two buildings making 3 and 4
				// of one matched product give 7.
				foreach (ProductDefinition product in GameData.instance.GetAssetsRO(typeof(ProductDefinition)))
				{
					if (target.productFilter.FilterProduct(product))
					{
						generated += recipeUser.GetProducedInRange(product, dynamicEvent.startDate, today);
					}
				}
			}
			return generated;
		}

		public override bool IsCompleted(DynamicWorldEvent dynamicEvent)
		{
			ProductGenerationDynamicEventObjective objective = (ProductGenerationDynamicEventObjective)dynamicEvent.dynamicData.objective;
			foreach (ObjectiveProductTarget target in objective.productTargets)
			{
				if (GetGeneratedProduct(dynamicEvent, target) < target.amount)
				{
					return false;
				}
			}
			return true;
		}
	}
}
