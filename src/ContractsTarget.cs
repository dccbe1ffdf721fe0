namespace BelnoTor
{
	/// <summary>
	/// Marks the building that receives the deliveries of a settlement's contracts: what an actor
	/// puts into its storage fills that actor's contracts for it, and the products they take are
	/// handed over.
	/// </summary>
	[SavegameEntityComponent]
	public class ContractsTarget : BuildingBehaviour
	{
		private void Awake()
		{
			storage.onPut += OnStoragePut;
		}

		private void OnDestroy()
		{
			storage.onPut -= OnStoragePut;
		}

		private void OnStoragePut(ProductDefinition product, int amount, IActor putter)
		{
			int taken = (putter?.contracts as ContractsAgent)?.Deliver(this, product, amount) ?? 0;
			if (taken > 0)
			{
				storage.Pull(product, taken);
			}
		}
	}
}
