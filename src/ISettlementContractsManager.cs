namespace BelnoTor
{
	/// <summary>
	/// The delivery contract a settlement currently offers.
	/// </summary>
	public interface ISettlementContractsManager
	{
		bool hasContract { get; }

		Contract currentContract { get; }

		Contract AcceptContract();

		void RejectContract();
	}
}
