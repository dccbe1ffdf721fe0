namespace BelnoTor
{
	/// <summary>
	/// The money a contract's outcome brings or costs, as the contract view shows it.
	/// </summary>
	public class ContractResultUIView
	{
		public float money;
	}
}
