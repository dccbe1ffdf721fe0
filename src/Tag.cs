using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Tag that implies other tags, forming a graph of implication.
	/// </summary>
	[Serializable]
	public abstract class Tag<T> : ScriptableObject where T : Tag<T>
	{
		/// <summary>
		/// If true, this tag can only be attained by implication. It should not be put intentionally on anything as it's
		/// a child entry. This doesn't offer any special functionality, but rather it's just some editor-time indicator
		/// for everyone to know.
		/// </summary>
		public bool onlyImplicit;

		[SerializeField]
		public T[] impliedTags;

		public bool Implies(T tag)
		{
			return Tagsonomy<T>.Imply(impliedTags, tag);
		}

		public void Visit(Action<T> action)
		{
			Visit((T)this, action);
		}

		/// <summary>
		/// Depth-first tracking the current path, so a shared child is visited once per path and a
		/// cycle stops where it loops back.
		/// </summary>
		private void Visit(T tag, Action<T> action)
		{
			VisitPath(tag, action, new HashSet<T>());
		}

		private void VisitPath(T tag, Action<T> action, HashSet<T> path)
		{
			if (!path.Add(tag))
			{
				return;
			}

			action.Invoke(tag);

			foreach (T implied in tag.impliedTags)
			{
				VisitPath(implied, action, path);
			}

			path.Remove(tag);
		}

		public override string ToString()
		{
			return name;
		}
	}

	public class Tagsonomy<T> where T : Tag<T>
	{
		protected T[] tags;

		public Tagsonomy(T[] tagArray)
		{
			this.tags = tagArray;
		}

		public bool HasTag(T tag)
		{
			return Imply(tags, tag);
		}

		/// <summary>
		/// Iterative depth-first search with a visited set, so a cycle that does not contain the
		/// target still ends.
		/// </summary>
		public static bool Imply(IList<T> given, T target)
		{
			if (given.Contains(target))
			{
				return true;
			}

			var list = ListPool<T>.Get();
			var visited = HashSetPool<T>.Get();

			for (int i = 0; i < given.Count; i++)
			{
				list.Add(given[i]);
			}

			while (list.Count > 0)
			{
				int     nextEntryIndex = list.Count - 1;
				T nextEntry = list[nextEntryIndex];
				list.RemoveAt(nextEntryIndex);

				if (!visited.Add(nextEntry))
				{
					continue;
				}

				if (nextEntry == target)
				{
					// The pooled collections go back on both exit paths.
					ListPool<T>.Return(list);
					HashSetPool<T>.Return(visited);
					return true;
				}

				foreach (var tag in nextEntry.impliedTags)
				{
					list.Add(tag);
				}
			}

			ListPool<T>.Return(list);
			HashSetPool<T>.Return(visited);
			return false;
		}

		/// <summary>
		/// Returns each distinct tag reachable from the given tags once; the visited set makes
		/// cycles safe here.
		/// </summary>
		public List<T> GetTags(List<T> preAlloc = null)
		{
			ListPool<T>.GetIfNull(ref preAlloc);

			var stack = StackPool<T>.Get();
			var set = HashSetPool<T>.Get();

			foreach (var tag in tags)
			{
				stack.Push(tag);
			}

			while (stack.Count > 0)
			{
				var tag = stack.Pop();

				if (set.Add(tag))
				{
					preAlloc.Add(tag);

					foreach (var implied in tag.impliedTags)
					{
						stack.Push(implied);
					}
				}
			}

			StackPool<T>.Return(stack);
			HashSetPool<T>.Return(set);
			return preAlloc;
		}
	}
}
