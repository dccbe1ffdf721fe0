// Stand-in for Unity.Jobs: job interfaces and handles; a scheduled job runs at once, synchronously, so its handle is always complete.
namespace Unity.Jobs
{
	public interface IJobParallelFor
	{
		void Execute(int index);
	}

	public struct JobHandle
	{
		public bool IsCompleted => true;

		/// <summary>The job already ran when it was scheduled.</summary>
		public void Complete()
		{
		}

		/// <summary>Jobs here run when scheduled, so there is no batch left to kick off.</summary>
		public static void ScheduleBatchedJobs()
		{
		}
	}

	public static class IJobParallelForExtensions
	{
		public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default(JobHandle)) where T : struct, IJobParallelFor
		{
			Run(jobData, arrayLength);
			return new JobHandle();
		}

		public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobParallelFor
		{
			for (int i = 0; i < arrayLength; i++)
				jobData.Execute(i);
		}
	}
}
