namespace BelnoTor
{
	/// <summary>
	/// The fixed panels of the game screen.
	/// </summary>
	public enum StaticPanelType
	{
		Research,
		Finances,
		Companies,
		Auctions,
		Loans,
		Permits
	}
}
