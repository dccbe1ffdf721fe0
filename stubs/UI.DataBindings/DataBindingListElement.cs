// Stands in for the maker's data-binding library: one element of a bound list, holding its item.
using UnityEngine;

namespace UI.DataBindings
{
	public class DataBindingListElement : MonoBehaviour
	{
		/// <summary>The list item this element shows; the bindings inside it read from it.</summary>
		public object cachedObject { get; private set; }

		internal void Bind(object item)
		{
			cachedObject = item;
			foreach (DataBindingLeaf leaf in GetComponentsInChildren<DataBindingLeaf>(true))
			{
				if (leaf.source == null && leaf.GetComponentInParent<DataBindingListElement>() == this)
					leaf.ForceUpdate(true);
			}
		}
	}
}
