// Stand-in for Unity.Collections: NativeArray<T> on a managed array, its allocators, options and job-safety attribute.
using System;

namespace Unity.Collections
{
	public enum Allocator
	{
		Invalid = 0,
		None = 1,
		Temp = 2,
		TempJob = 3,
		Persistent = 4
	}

	public enum NativeArrayOptions
	{
		UninitializedMemory = 0,
		ClearMemory = 1
	}

	/// <summary>A fixed-length array that must be disposed; reading or writing after Dispose throws, as in the engine's safety checks.</summary>
	public struct NativeArray<T> : IDisposable where T : struct
	{
		private T[] m_Buffer;

		public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
		{
			if (allocator <= Allocator.None)
				throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", nameof(allocator));
			if (length < 0)
				throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
			m_Buffer = new T[length];
		}

		public int Length => Buffer.Length;

		private T[] Buffer
		{
			get
			{
				if (m_Buffer == null)
					throw new ObjectDisposedException("The NativeArray has been deallocated, it is not allowed to access it");
				return m_Buffer;
			}
		}

		public T this[int index]
		{
			get => Buffer[index];
			set => Buffer[index] = value;
		}

		public T[] ToArray() => (T[])Buffer.Clone();

		public void Dispose()
		{
			if (m_Buffer == null)
				throw new ObjectDisposedException("The NativeArray has already been deallocated");
			m_Buffer = null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class NativeDisableParallelForRestrictionAttribute : Attribute
	{
	}
}
