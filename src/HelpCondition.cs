/*
 * Base for help triggers: each condition asset pairs a HelpInfo with the game modules it applies
 * to and hooks itself into the event dispatcher. HelpManager subscribes the conditions it keeps
 * active. When an event of type T arrives, the subclass's Handle decides whether the info should
 * be offered and may fill arguments for its text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	public abstract class HelpCondition : ScriptableObject, IGameDataObject
	{
		public string groupName
		{
			get
			{
				return info.groupName;
			}
		}

		public DataCategory category
		{
			get
			{
				return info.category;
			}
		}

		public abstract void SubscribeToEvents(EventDispatcher dispatcher);

		public abstract void UnsubscribeFromEvents(EventDispatcher dispatcher);

		public GameModule[] modules;

		[GameDataObjectProperty(typeof(HelpInfo))]
		public HelpInfo info;
	}
	public abstract class HelpCondition<T> : HelpCondition
	{
		protected abstract bool Handle(T e, IDictionary<string, object> arguments);

		public override void SubscribeToEvents(EventDispatcher dispatcher)
		{
			// This asset is the receiver key, which RemoveReceiver uses to drop the subscription
			// again.
			dispatcher.AddReceiver<T>(this, new Action<T>(HandleInternal));
		}

		public override void UnsubscribeFromEvents(EventDispatcher dispatcher)
		{
			dispatcher.RemoveReceiver<T>(this);
		}

		/// <summary>
		/// Arguments go into a pooled dictionary that is returned right after TryShow, so they must
		/// not be kept past this call; HelpManager.Show copies the entries into its own dictionary.
		/// </summary>
		private void HandleInternal(T e)
		{
			Dictionary<string, object> dictionary = DictionaryPool<string, object>.Get();
			if (Handle(e, dictionary))
			{
				ManagerBehaviour<HelpManager>.instance.TryShow(info, dictionary);
			}
			DictionaryPool<string, object>.Return(dictionary);
		}
	}
}
