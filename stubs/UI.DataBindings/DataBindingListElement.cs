// Stands in for the maker's data-binding library: one element of a bound list, holding its item.
using System.Reflection;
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

		/// <summary>
		/// What a button of the element calls (a persistent call with the method's name as its string): the item's own
		/// method of that name taking nothing, else that method of the nearest behaviour above taking the item.
		/// </summary>
		public void Send(string methodName)
		{
			if (cachedObject == null)
				return;
			MethodInfo own = cachedObject.GetType().GetMethod(methodName, new System.Type[0]);
			if (own != null)
			{
				own.Invoke(cachedObject, null);
				return;
			}
			foreach (MonoBehaviour behaviour in transform.parent.GetComponentsInParent<MonoBehaviour>())
			{
				MethodInfo method = behaviour.GetType().GetMethod(methodName, new[] { cachedObject.GetType() });
				if (method != null)
				{
					method.Invoke(behaviour, new[] { cachedObject });
					return;
				}
			}
			Debug.LogError("No method " + methodName + " for " + cachedObject + " above " + name + ".");
		}
	}
}
