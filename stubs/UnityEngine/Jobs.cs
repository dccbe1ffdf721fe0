// Stand-in for UnityEngine.Jobs: transform jobs; a scheduled job runs at once over the transforms, synchronously.
using System;
using System.Collections.Generic;
using Unity.Jobs;

namespace UnityEngine.Jobs
{
	/// <summary>A job's view of one transform.</summary>
	public struct TransformAccess
	{
		private readonly Transform m_Transform;

		internal TransformAccess(Transform transform)
		{
			m_Transform = transform;
		}

		public Vector3 localPosition { get => m_Transform.localPosition; set => m_Transform.localPosition = value; }
	}

	public struct TransformAccessArray : IDisposable
	{
		private List<Transform> m_Transforms;

		public TransformAccessArray(int capacity, int desiredJobCount = -1)
		{
			m_Transforms = new List<Transform>(capacity);
		}

		public int length => Items.Count;

		private List<Transform> Items => m_Transforms ?? throw new InvalidOperationException("TransformAccessArray is not created.");

		public Transform this[int index] => Items[index];

		public void Add(Transform transform) => Items.Add(transform);

		/// <summary>Removes the element by moving the last one into its place.</summary>
		public void RemoveAtSwapBack(int index)
		{
			List<Transform> items = Items;
			int last = items.Count - 1;
			items[index] = items[last];
			items.RemoveAt(last);
		}

		public void Dispose() => m_Transforms = null;
	}

	public interface IJobParallelForTransform
	{
		void Execute(int index, TransformAccess transform);
	}

	public static class IJobParallelForTransformExtensions
	{
		/// <summary>
		/// Runs Execute at once on the calling thread and ignores dependsOn, unlike Unity, which
		/// queues the job for worker threads to run after dependsOn.
		/// </summary>
		public static JobHandle Schedule<T>(this T jobData, TransformAccessArray transforms, JobHandle dependsOn = default(JobHandle)) where T : struct, IJobParallelForTransform
		{
			for (int i = 0; i < transforms.length; i++)
			{
				Transform t = transforms[i];
				if (t)
					jobData.Execute(i, new TransformAccess(t));
			}
			return new JobHandle();
		}
	}
}
