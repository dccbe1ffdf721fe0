/*
 * Declares a callback type receiving a mineable and an int amount.
 */
namespace BelnoTor
{
	public delegate void ResourceAmountChangedEventHandler(IMineable mineable, int amount);
}
