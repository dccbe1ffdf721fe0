namespace BelnoTor
{
	/// <summary>
	/// A handle to an entity kept by an AdvancedPooledEntityManager: the entity's slot in the pool
	/// and the slot's version when the handle was given out.
	/// </summary>
	public interface IPooledEntityHandle<THandle> where THandle : struct
	{
		int index { get; }

		int version { get; }

		/// <summary>
		/// A handle to the slot at the version.
		/// </summary>
		THandle Create(int index, int version);

		/// <summary>
		/// Called just before the entity goes back to the pool, while the handle is still valid.
		/// </summary>
		void OnReturn();
	}
}
