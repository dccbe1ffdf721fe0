namespace BelnoTor
{
	/// <summary>
	/// A part of an actor, on the actor's GameObject or its children; the actor hands it itself
	/// on Awake and passes the world-ready call on to it.
	/// </summary>
	public interface IActorComponent
	{
		void OnActorAwake(IActor actor);

		void OnWorldBecameReady(bool isLoadedFromSavegame);
	}
}
