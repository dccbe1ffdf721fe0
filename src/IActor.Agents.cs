namespace BelnoTor
{
	/// <summary>
	/// The actor's parts that come with buildings, money, research, world events and contracts.
	/// </summary>
	public partial interface IActor
	{
		IActorBuildingCollection buildings { get; }

		IMoneyAgent money { get; }

		ITechTreeAgent techTree { get; }

		ActorModifiers modifiers { get; }

		IContractsAgent contracts { get; }

		IAiSharedPathfinder sharedPathfinder { get; }

		IWorldEventAgent worldEvents { get; }
	}
}
