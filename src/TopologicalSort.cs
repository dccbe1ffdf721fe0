using System;
using System.Collections.Generic;

namespace BelnoTor
{
	public static class TopologicalSort
	{
		/// <summary>
		/// Orders the items so that each comes after its dependencies (depth first, keeping the
		/// source order otherwise). Only items of the source are returned; dependencies outside it
		/// just order them. A cycle throws when throwOnCycle is set, else it is broken where it is
		/// found.
		/// </summary>
		public static IList<T> TSort<T>(IEnumerable<T> source, Func<T, IEnumerable<T>> dependencies, bool throwOnCycle = false)
		{
			var sorted = new List<T>();
			var members = new HashSet<T>(source);
			var visited = new HashSet<T>();
			var inProgress = new HashSet<T>();

			foreach (T item in source)
			{
				Visit(item, dependencies, members, sorted, visited, inProgress, throwOnCycle);
			}

			return sorted;
		}

		private static void Visit<T>(T item, Func<T, IEnumerable<T>> dependencies, HashSet<T> members, List<T> sorted, HashSet<T> visited, HashSet<T> inProgress, bool throwOnCycle)
		{
			if (visited.Contains(item))
			{
				return;
			}

			if (!inProgress.Add(item))
			{
				if (throwOnCycle)
				{
					throw new ArgumentException("Cyclic dependency found at " + item + ".");
				}
				return;
			}

			IEnumerable<T> itemDependencies = dependencies(item);
			if (itemDependencies != null)
			{
				foreach (T dependency in itemDependencies)
				{
					Visit(dependency, dependencies, members, sorted, visited, inProgress, throwOnCycle);
				}
			}

			inProgress.Remove(item);
			visited.Add(item);
			if (members.Contains(item))
			{
				sorted.Add(item);
			}
		}
	}
}
