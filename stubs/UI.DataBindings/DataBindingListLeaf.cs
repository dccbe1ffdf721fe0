// Stands in for the maker's data-binding library: a bound list shown as one element per item.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI.DataBindings
{
	/// <summary>
	/// Binds to an enumerable and keeps one copy of <see cref="elementPrefab"/> per item under
	/// <see cref="container"/> (this object when unset), in the items' order.
	/// </summary>
	public class DataBindingListLeaf : DataBindingLeaf
	{
		public DataBindingListElement elementPrefab;

		public Transform container;

		private readonly List<object> items = new List<object>();

		private readonly List<DataBindingListElement> elements = new List<DataBindingListElement>();

		/// <summary>Removes every element; the next update builds them again.</summary>
		public void Clear()
		{
			foreach (DataBindingListElement element in elements)
			{
				if (element != null)
					Destroy(element.gameObject);
			}
			elements.Clear();
			items.Clear();
			ResetValue();
		}

		protected override bool HasChanged(object value)
		{
			List<object> newItems = ToList(value);
			if (newItems.Count != items.Count)
				return true;
			for (int i = 0; i < newItems.Count; i++)
			{
				if (!Equals(newItems[i], items[i]))
					return true;
			}
			return false;
		}

		protected override void OnValueChanged(object value)
		{
			items.Clear();
			items.AddRange(ToList(value));
			Transform parent = container != null ? container : transform;
			for (int i = 0; i < items.Count; i++)
			{
				if (i == elements.Count)
				{
					DataBindingListElement element = Instantiate(elementPrefab, parent);
					element.gameObject.SetActive(true);
					elements.Add(element);
				}
				elements[i].Bind(items[i]);
			}
			while (elements.Count > items.Count)
			{
				DataBindingListElement extra = elements[elements.Count - 1];
				elements.RemoveAt(elements.Count - 1);
				Destroy(extra.gameObject);
			}
		}

		private static List<object> ToList(object value)
		{
			List<object> list = new List<object>();
			if (value is IEnumerable enumerable && !(value is string))
			{
				foreach (object item in enumerable)
					list.Add(item);
			}
			return list;
		}
	}
}
