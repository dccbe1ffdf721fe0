namespace BelnoTor
{
	/// <summary>
	/// A building that cleans pollution around it. At the end of each day it works on the current
	/// cleanup while the building's storage holds its products; after daysToCleanup days it takes
	/// them from the storage and lowers the pollution of the tiles of its terrain within range by
	/// GetCleanAmount().
	/// </summary>
	[SavegameEntityComponent]
	public class PollutionManagementBuilding : BuildingBehaviour
	{
		public ProductList products = new ProductList();

		public PollutionManager.Terrain terrain;

		public int daysToCleanup = 1;

		/// <summary>
		/// Pollution one cleanup takes off each tile at full efficiency.
		/// </summary>
		public float cleanAmount;

		public int range = 5;

		[SavegameSerialized]
		private int _daysRemaining;

		private LazyComponentRef<BuildingEfficiency> _efficiency;

		/// <summary>
		/// Share of the current cleanup still to run: 1 as it starts, falling to 0.
		/// </summary>
		public float cleanProgress => (float)_daysRemaining / daysToCleanup;

		public float GetCleanAmount()
		{
			BuildingEfficiency efficiency = _efficiency.Get(building);
			return efficiency ? cleanAmount * efficiency.efficiency : cleanAmount;
		}

		private void Awake()
		{
			_daysRemaining = daysToCleanup;
		}

		private void Start()
		{
			ManagerBehaviour<TimeManager>.instance.onDayEnd += OnDayEnd;
		}

		private void OnDestroy()
		{
			if (ManagerBehaviour<TimeManager>.instance)
			{
				ManagerBehaviour<TimeManager>.instance.onDayEnd -= OnDayEnd;
			}
		}

		private void OnDayEnd(GameDate today)
		{
			IProductStorage productStorage = storage;
			bool canWork = productStorage != null && building.IsStateFlagSet(BuildingStateFlags.UserEnabled) && HasProducts(productStorage);
			building.SetStateFlag(BuildingStateFlags.CanWork, canWork);
			building.SetStateFlag(BuildingStateFlags.IsWorking, canWork);
			if (!canWork || --_daysRemaining > 0)
			{
				return;
			}
			_daysRemaining = daysToCleanup;
			foreach (Product product in products)
			{
				productStorage.Pull(product.definition, product.amount, building.buildingOwner);
			}
			Clean(GetCleanAmount());
		}

		private bool HasProducts(IProductStorage productStorage)
		{
			foreach (Product product in products)
			{
				if (productStorage.Count(product.definition) < product.amount)
				{
					return false;
				}
			}
			return true;
		}

		private void Clean(float amount)
		{
			Tile.GetCoordinates(building.tile, out int cx, out int cy);
			foreach (int tile in TerrainHelper.GetTilesInRadius(cx, cy, range))
			{
				if (terrain == PollutionManager.Terrain.ALL || (terrain == PollutionManager.Terrain.WATER) == World.Water.IsWater(tile))
				{
					ManagerBehaviour<PollutionManager>.instance.Clean(tile, amount);
				}
			}
		}
	}
}
