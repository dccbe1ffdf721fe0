namespace BelnoTor
{
	/// <summary>
	/// Sent when an actor has bought a share bundle of a company.
	/// </summary>
	public struct CompanySharePurchasedEvent
	{
		public IActor buyer;

		public CompanySharePurchasedEvent(IActor buyer)
		{
			this.buyer = buyer;
		}
	}
}
