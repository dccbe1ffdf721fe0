namespace BelnoTor
{
	/// <summary>
	/// A source of a resource that harvesters take from.
	/// </summary>
	public interface IMineable
	{
		int resourceAmount { get; }

		event ResourceAmountChangedEventHandler resourceAmountChanged;

		/// <summary>
		/// Takes amount; false when the source could not give it.
		/// </summary>
		bool MineResource(int amount);
	}
}
