// Stands in for the maker's data-binding library: a UI part bound to a value read from a data source.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UI.DataBindings
{
	/// <summary>
	/// Reads the member path (dotted, fields or properties; empty for the source itself) from its source:
	/// <see cref="source"/> when set, else the data of the nearest <see cref="DataBindingListElement"/> above.
	/// The value is read again after every frame and on <see cref="ForceUpdate"/>; when it changed (or the update
	/// is forced) it is handed to <see cref="OnValueChanged"/>.
	/// </summary>
	public abstract class DataBindingLeaf : MonoBehaviour
	{
		public Object source;

		public string path;

		private bool hasValue;

		private object lastValue;

		public void ForceUpdate(bool force)
		{
			object value = ReadValue();
			if (!force && hasValue && !HasChanged(value))
				return;
			hasValue = true;
			lastValue = value;
			OnValueChanged(value);
		}

		public object ReadValue()
		{
			object current = GetSourceObject();
			if (string.IsNullOrEmpty(path))
				return current;
			foreach (string member in path.Split('.'))
			{
				if (current == null || (current is Object unityObject && !unityObject))
					return null;
				current = ReadMember(current, member);
			}
			return current;
		}

		public object GetSourceObject()
		{
			if (source != null)
				return source;
			DataBindingListElement element = GetComponentInParent<DataBindingListElement>();
			return element != null ? element.cachedObject : null;
		}

		/// <summary>Forgets the value last handed on, so the next update hands it on again.</summary>
		protected void ResetValue()
		{
			hasValue = false;
			lastValue = null;
		}

		protected virtual bool HasChanged(object value)
		{
			return !Equals(value, lastValue);
		}

		protected abstract void OnValueChanged(object value);

		protected virtual void LateUpdate()
		{
			ForceUpdate(false);
		}

		private static object ReadMember(object target, string member)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
			Type type = target.GetType();
			PropertyInfo property = type.GetProperty(member, flags);
			if (property != null && property.GetIndexParameters().Length == 0)
				return property.GetValue(target, null);
			FieldInfo field = type.GetField(member, flags);
			if (field != null)
				return field.GetValue(target);
			throw new MissingMemberException(type.FullName, member);
		}
	}
}
