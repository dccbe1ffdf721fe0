/*
 * Keeps a registry of actors as a list and as an id lookup. The list and the id counter are saved
 * with the game, so ids continue after a load. The id dictionary is not saved, so
 * AfterSavegameLoad rebuilds it from the loaded list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    [SavegameManagerObject(queue = 1)]
    public class ActorManager : ManagerBehaviour<ActorManager> {
        [SavegameEntityList]
        private List<IActor> _actors = new List<IActor>();

        /// <summary>
        /// Wraps the live list in a new ReadOnlyList on every access.
        /// </summary>
        public ReadOnlyList<IActor> actors => new ReadOnlyList<IActor>(_actors);
        private Dictionary<int, IActor> _actorsById = new Dictionary<int, IActor>();

        [SavegameSerialized]
        private int _uniqueActorId = 1;

        public event Action<IActor> actorRegistered;
        public event Action<IActor> actorDeregistered;

        public int GetUniqueActorId() {
            // Post-increment: the first call returns 1 and leaves 2 for the next.
            return _uniqueActorId++;
        }

        public void DeregisterActor(IActor actor) {
            _actors.Remove(actor);
            _actorsById.Remove(actor.id);
            actorDeregistered?.Invoke(actor);
        }

        public void RegisterActor(IActor actor) {
            _actors.Add(actor);
            // The indexer overwrites any actor already stored under the same id instead of
            // throwing.
            _actorsById[actor.id] = actor;
            var asBehaviour = actor as MonoBehaviour;
            if (asBehaviour != null) {
                // With worldPositionStays false, the actor keeps its local position, rotation and
                // scale values when moved under the manager.
                asBehaviour.transform.SetParent(transform, false);
            }
            actorRegistered?.Invoke(actor);
        }

        public IActor GetActor(int actorId) {
            IActor actor;
            if (!_actorsById.TryGetValue(actorId, out actor)) {
                return null;
            }
            return actor;
        }

        public void AfterSavegameLoad()
        {
            foreach (var actor in _actors)
            {
                _actorsById[actor.id] = actor;
            }
        }
    }
}
