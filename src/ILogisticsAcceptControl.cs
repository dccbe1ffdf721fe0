namespace BelnoTor
{
	/// <summary>
	/// A building that decides which deliveries it takes.
	/// </summary>
	public interface ILogisticsAcceptControl
	{
		bool CanAccept(IActor actor, ProductDefinition product);
	}
}
