namespace BelnoTor
{
	/// <summary>
	/// Marks the settlement component that supplies the settlement's needs from its shops.
	/// </summary>
	public interface ISettlementNeedsFulfiller
	{
	}
}
