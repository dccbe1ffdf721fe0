/*
 * Holds the query window's parameter list for one context object at a time. ShowInfo fills it from
 * the given parameters, the context's IQueryInfoProvider components and any extra providers.
 * HideInfo freezes the current values into static entries and drops the context, so the list still
 * shows data after its source is gone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UI.DataBindings;
using UI.DataBindings.Providers;

namespace BelnoTor
{
	public class QueryToolUI : ManagerBehaviour<QueryToolUI>
	{
		public readonly List<IQueryParameter> parameters = new List<IQueryParameter>();

		public GameObject window;
		public DataBindingListLeaf listLeaf;
		public QueryInfo currentInfo;

		public bool active
		{
			get { return window.activeSelf; }
			set
			{
				window.SetActive(value);
				// UIOpenedEvent is dispatched only when the window opens, not when it closes.
				if (value)
				{
					ManagerBehaviour<EventDispatcher>.instance.DispatchEvent(new UIOpenedEvent(this));
				}
			}
		}

		public Object currentContext { get; private set; }
		/// <summary>
		/// Uses Unity's object truth test, so this is false both for null and for a destroyed
		/// context.
		/// </summary>
		public bool hasInfo => currentContext;

		public string currentInfoTile => currentInfo.title;

		public void ShowInfo(QueryInfo info, IEnumerable<QueryParameter> parameters, Object context,
		                     params IQueryInfoProvider[] additionalProviders)
		{
			// Does nothing while the window is closed or the context is missing or destroyed,
			// which leaves the previous list in place.
			if (!context || !active)
			{
				return;
			}
			currentContext = context;
			currentInfo = info;

			this.parameters.Clear();
			if (parameters != null)
			{
				this.parameters.AddRange(parameters);
			}

			CollectProviders(context);
			additionalProviders.ForEach(p => p.CollectParameters(this.parameters));

			listLeaf.Clear();
			listLeaf.ForceUpdate(true);
		}

		public void Toggle()
		{
			active = !active;
			// Closing with a live context freezes its values before the window is used again.
			if (!active && currentContext)
			{
				HideInfo(currentContext);
			}
		}

		private void CollectProviders(Object context)
		{
			var go = context as GameObject;
			if (go != null)
			{
				go.GetComponents<IQueryInfoProvider>().ForEach(p => p.CollectParameters(parameters));
			}

			var component = context as Component;
			if (component != null)
			{
				component.GetComponents<IQueryInfoProvider>().ForEach(p => p.CollectParameters(parameters));
			}
		}

		public void HideInfo(Object context)
		{
			if (currentContext != context)
			{
				return;
			}
			var oldParameters = ListPool<IQueryParameter>.Get(parameters); 
			parameters.Clear();
			parameters.AddRange(oldParameters.Select(p => new StaticQueryParameter
			{
				name = p.name,
				value = p.value
			}));
			ListPool<IQueryParameter>.Return(oldParameters);
			currentContext = null;
		}

		public string GetParameterValue(QueryParameter parameter)
		{
			return parameter.valueGetter.Invoke(currentContext);
		}
	}
}
