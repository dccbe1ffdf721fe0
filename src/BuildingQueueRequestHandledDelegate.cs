/*
 * Callback type invoked with the outcome of a building queue request.
 */
namespace BelnoTor
{
	public delegate void BuildingQueueRequestHandledDelegate(BuildingQueueRequestHandledDelegateArgs args);
}
