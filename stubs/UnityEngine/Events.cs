// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents whose persistent calls (target and method name,
// kept in prefabs and copied by Instantiate) and runtime listeners really are called.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	/// <summary>A call set on the event in a prefab: the named method of the target, taking no argument, the event's first or the call's string.</summary>
	[Serializable]
	public class PersistentCall
	{
		/// <summary>A component, or a GameObject whose behaviours that have the method are called.</summary>
		public Object target;

		public string methodName;

		/// <summary>When set, the method is handed this instead of the event's argument.</summary>
		public string stringArgument;

		internal void Invoke(object argument)
		{
			if (!target)
				return;
			if (!string.IsNullOrEmpty(stringArgument))
				argument = stringArgument;
			if (target is GameObject gameObject)
			{
				gameObject.SendMessage(methodName, argument, SendMessageOptions.RequireReceiver);
				return;
			}
			MethodInfo method = Messages.Find(target.GetType(), methodName, argument);
			if (method == null)
				Debug.LogError("No method " + methodName + " on " + target.name + " for a persistent call.");
			else
				Messages.Invoke(target, method, method.GetParameters().Length == 0 ? new object[0] : new[] { argument });
		}
	}

	/// <summary>Persistent calls, then runtime listeners in the order added; an Invoke calls those present when it starts.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField]
		private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		private readonly List<Delegate> listeners = new List<Delegate>();

		protected void AddDelegate(Delegate call)
		{
			if (call != null)
				listeners.Add(call);
		}

		protected void RemoveDelegate(Delegate call)
		{
			int index = listeners.FindIndex(d => d.Equals(call));
			if (index >= 0)
				listeners.RemoveAt(index);
		}

		/// <summary>Calls the persistent calls and returns the runtime listeners present now, which the caller then calls.</summary>
		protected Delegate[] Snapshot(object argument = null)
		{
			Delegate[] present = listeners.ToArray();
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
				call.Invoke(argument);
			return present;
		}

		public void RemoveAllListeners() => listeners.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => AddDelegate(call);

		public void Invoke()
		{
			foreach (Delegate d in Snapshot())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => AddDelegate(call);

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot(arg0))
				((UnityAction<T0>)d)(arg0);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddDelegate(call);

		public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveDelegate(call);

		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
		{
			foreach (Delegate d in Snapshot())
				((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
		}
	}
}
