/*
 * Ordered chain of border vertex indices kept in a linked list and built from one edge or from a
 * sequence. MergeWith joins another chain that ends where this one starts, or starts where this
 * one ends, so the shared vertex appears only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelnoTor
{
	[Serializable]
	public class RegionBorder : IEnumerable<int>
	{
		private readonly LinkedList<int> _vertices = new LinkedList<int>();

		public RegionBorder() { }

		public RegionBorder(int from, int to)
		{
			_vertices.AddLast(from);
			_vertices.AddLast(to);
		}

		public RegionBorder(IEnumerable<int> vertices)
		{
			foreach (int vertex in vertices)
			{
				_vertices.AddLast(vertex);
			}
		}

		public IEnumerable<int> vertices => _vertices;
		public int vertexCount => _vertices.Count;
		/// <summary>
		/// first and last throw on an empty border, such as one made by the parameterless
		/// constructor.
		/// </summary>
		public int first => _vertices.First.Value;
		public int last => _vertices.Last.Value;

		/// <summary>
		/// Only end-to-start joins are checked, so a chain running the other way is not merged. For
		/// example, [5,6] merged with [3,4,5] becomes [3,4,5,6]. The other border is left
		/// unchanged, and nothing changes when false is returned.
		/// </summary>
		public bool MergeWith(RegionBorder otherBorder)
		{
			if (first == otherBorder.last)
			{
				InsertBefore(otherBorder);
				return true;
			}

			if (last == otherBorder.first)
			{
				InsertAfter(otherBorder);
				return true;
			}

			return false;
		}

		public IEnumerator<int> GetEnumerator()
		{
			return _vertices.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private void InsertBefore(RegionBorder border)
		{
			_vertices.RemoveFirst();

			// Walking the other border backwards while adding at the front keeps its order.
			for (LinkedListNode<int> borderVertex = border._vertices.Last; borderVertex != null; borderVertex = borderVertex.Previous)
			{
				_vertices.AddFirst(borderVertex.Value);
			}
		}

		private void InsertAfter(RegionBorder border)
		{
			_vertices.RemoveLast();

			foreach (var borderVertex in border._vertices)
			{
				_vertices.AddLast(borderVertex);
			}
		}

	}
}
