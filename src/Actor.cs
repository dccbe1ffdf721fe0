using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Base of the actors. Its IActorComponents (on its GameObject and children) are handed the
	/// actor on Awake and get the world-ready call through it; Get finds them by type.
	/// </summary>
	public abstract class Actor : MonoBehaviour, IActor, IWorldReadyListener
	{
		[SavegameSerialized]
		private string _actorName;

		[SavegameSerialized]
		protected Color _color;

		[SavegameConstructorParams]
		protected object[] _constructorParameters;

		private readonly Dictionary<Type, object> _components = new Dictionary<Type, object>();

		public int id { get; set; }

		public string actorName
		{
			get => _actorName;
			set => _actorName = value;
		}

		public Color color
		{
			get => _color;
			set => _color = value;
		}

		public T Get<T>()
		{
			object component;
			if (!_components.TryGetValue(typeof(T), out component) || Utils.IsNull(component))
			{
				component = GetComponentInChildren<T>(true);
				_components[typeof(T)] = component;
			}

			return (T) component;
		}

		protected virtual void Awake()
		{
			foreach (IActorComponent component in GetComponentsInChildren<IActorComponent>(true))
			{
				component.OnActorAwake(this);
			}
		}

		public virtual void OnWorldBecameReady(bool isLoadedFromSavegame)
		{
			foreach (IActorComponent component in GetComponentsInChildren<IActorComponent>(true))
			{
				component.OnWorldBecameReady(isLoadedFromSavegame);
			}
		}

		/// <summary>
		/// Difficulty settings of this actor's own, used instead of the game's; the base actor has
		/// none.
		/// </summary>
		public virtual bool TryGetDifficultyParametersOverride(out DifficultyParameters difficultyParametersOverride)
		{
			difficultyParametersOverride = null;
			return false;
		}

		/// <summary>
		/// Called by the savegame once the actor's saved fields are restored.
		/// </summary>
		public virtual void AfterSavegameLoad()
		{
		}

		protected virtual void OnDestroy()
		{
			_components.Clear();
		}

		public override string ToString()
		{
			return actorName;
		}
	}
}
