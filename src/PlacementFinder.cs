/*
 * Base for searches that find where an AI actor can put a building. Subclasses run the search in
 * FindPlacement and pass each candidate to TryEnqueueResult, which validates and scores it, then
 * either queues it or holds it as low-score until FlushLowScoreResults. Callers poll HasResult and
 * take one placement with TryGetResult. The state and the result queue are guarded by locks so the
 * search and its caller can touch them concurrently; where both locks are taken, _results is
 * locked before _stateLock. Initialize must run first, because validation and scoring use the
 * copies it makes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{

    public abstract class PlacementFinder : ScriptableObject, IPlacementFinder
    {

        public IActor actor { get; private set; }

        public PlacementFinderState state
        {
            get
            {
                lock (_stateLock)
                {
                    return _state;
                }
            }
            protected set
            {
                lock (_stateLock)
                {
                    _state = value;
                }
            }
        }

        /// <summary>
        /// Scores at or above this are queued at once. For example, with 0.9 a score of 0.95 is
        /// queued and 0.85 is held.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float evaluationThreshold = 0.9f;

        public PlacementValidator validator;
        public PlacementEvaluator evaluator;

        private PlacementValidator _validatorInstance;
        private PlacementEvaluator _evaluatorInstance;

        /// <summary>
        /// Placements waiting for the caller; any left over when a result is taken are disposed.
        /// </summary>
        private Queue<Placement> _results = new Queue<Placement>();
        /// <summary>
        /// Below-threshold placements kept until FlushLowScoreResults runs.
        /// </summary>
        private List<Placement> _lowScoreResults = new List<Placement>();

        private readonly object _stateLock = new object();
        private PlacementFinderState _state;

        #region API

        public void Initialize(IActor actor, IAiSharedPathfinder sharedPathfinder)
        {
            this.actor = actor;

            // Copies of the assets, so each finder has its own validator and evaluator state, such
            // as the validator's connection buffer.
            _validatorInstance = Instantiate(validator);
            _validatorInstance.Initialize(sharedPathfinder);

            _evaluatorInstance = Instantiate(evaluator);
        }

        /// <summary>
        /// Only a search in progress moves to STOPPING; other states stay as they are.
        /// </summary>
        public void Stop()
        {
            lock (_stateLock)
            {
                if (_state == PlacementFinderState.SEARCHING)
                {
                    _state = PlacementFinderState.STOPPING;
                }
            }
        }

        public abstract void FindPlacement(Building prefab, PlacementContext context, List<IPlacementFinderDecorator> decorators = null);
        public abstract void Dispose(Placement placement);

        public bool HasResult()
        {
            lock (_results)
            {
                return _results.Count > 0;
            }
        }

        /// <summary>
        /// Rechecks the first queued placement against the current world. If it no longer fits, it
        /// is disposed and false is returned, leaving the rest queued for another try. On success,
        /// every other queued placement is disposed and the search is stopped.
        /// </summary>
        public bool TryGetResult(Building prefab, PlacementContext context, out Placement placement)
        {
            placement = null;

            lock (_results)
            {
                if (_results.Count == 0)
                {
                    return false;
                }

                placement = _results.Dequeue();

                if (!ValidatePlacement(placement, prefab, context))
                {
                    placement.Dispose();
                    return false;
                }

                foreach (var placement0 in _results)
                {
                    placement0.Dispose();
                }
                _results.Clear();

                Stop();
            }

            return true;
        }

        #endregion

        #region Workunit Helpers

        /// <summary>
        /// Runs in order: hard validation, placement scoring, path finding, path scoring, combined
        /// score. Any discard returns false. True means the placement was kept, either queued or
        /// held as low-score, although EnqueueResult still disposes it if the search is no longer
        /// running.
        /// </summary>
        protected bool TryEnqueueResult(Placement placement, Building prefab, PlacementContext context, List<int> affectedTiles)
        {
            //Hard restrictions to throw out placement sites
            if (!ValidatePlacement(placement, prefab, context, affectedTiles))
            {
                return false;
            }

            PlacementEvaluation invariantEvaluation;
            _evaluatorInstance.EvaluatePlacement(placement, actor, prefab, context, affectedTiles, out invariantEvaluation);

            if (invariantEvaluation.discard)
            {
                return false;
            }

            if (!FindPathsForPlacement(placement, prefab, context, affectedTiles))
            {
                return false;
            }

            PlacementEvaluation pathEval;
            _evaluatorInstance.EvaluatePaths(placement, actor, prefab, context, affectedTiles, out pathEval);

            if (pathEval.discard)
            {
                return false;
            }

            PlacementEvaluation eval;
            _evaluatorInstance.CombineEvaluations(prefab, invariantEvaluation, pathEval, out eval);
            placement.score = eval.score;

            // Holding low scorers back lets every high scorer reach the queue, which TryGetResult
            // reads front first, before any of them.
            if (placement.score < evaluationThreshold)
            {
                _lowScoreResults.Add(placement);
            }
            else
            {
                EnqueueResult(placement);
            }

            return true;
        }

        /// <summary>
        /// Sorts held placements by score, highest first, with ties going to the lower index; e.g.
        /// (0.5, index 3), (0.7, index 5), (0.5, index 1) become 0.7/5, 0.5/1, 0.5/3. They are
        /// queued while searching and disposed once stopping or stopped. Both locks are held so the
        /// state cannot change midway.
        /// </summary>
        protected void FlushLowScoreResults()
        {
            lock (_results)
            {
                lock (_stateLock)
                {
                    var count = _lowScoreResults.Count;
                    if (_state == PlacementFinderState.SEARCHING)
                    {
                        _lowScoreResults.Sort(delegate (Placement x, Placement y)
                        {
                            var ret = y.score.CompareTo(x.score);
                            return ret != 0 ? ret : x.index.CompareTo(y.index);
                        });

                        for (var i = 0; i < count; i++)
                        {
                            var placement = _lowScoreResults[i];
                            EnqueueResult(placement);
                        }
                    }
                    else
                    {
                        for (var i = 0; i < count; i++)
                        {
                            var placement = _lowScoreResults[i];
                            Dispose(placement);
                        }
                    }

                    _lowScoreResults.Clear();
                }
            }
        }

        /// <summary>
        /// Reading state takes _stateLock inside the _results lock, the same order
        /// FlushLowScoreResults uses. C# locks are reentrant, so the nested call from there takes
        /// them again without blocking.
        /// </summary>
        private void EnqueueResult(Placement placement)
        {
            lock (_results)
            {
                if (state != PlacementFinderState.SEARCHING)
                {
                    Dispose(placement);
                    return;
                }
                     
                _results.Enqueue(placement);
            }
        }

        /// <summary>
        /// Will verify that the placement is valid by checking whether the restrictions of the building allow it to be
        /// placed at the specified tile and rotation.
        ///
        /// You can call it with null as the value for the `affectedTiles` parameter. This will make the function
        /// calculate the affected tiles of the placement itself and take care of allocating and reusing its buffer.
        /// If you already know the affected tiles of the placement, passing them to the function avoids some work
        /// and memory allocation/deallocation.
        /// </summary>
        protected bool ValidatePlacement(Placement placement, Building prefab, PlacementContext context, List<int> affectedTiles = null)
        {
            // The list goes back to the pool only when it was borrowed here; a list passed in by
            // the caller is left alone.
            var ownAffectedTiles = affectedTiles == null;
            if (ownAffectedTiles)
            {
                affectedTiles = GetAffectedTilesPooled(placement, prefab);
            }

            var isValid = _validatorInstance.ValidatePlacement(placement, prefab, context, affectedTiles);

            if (ownAffectedTiles)
            {
                ListPool<int>.Return(affectedTiles);
            }

            return isValid;
        }

        protected bool FindPathsForPlacement(Placement placement, Building prefab, PlacementContext context, List<int> affectedTiles)
        {
            return _validatorInstance.FindPathsForPlacement(placement, prefab, context, affectedTiles);
        }

        /// <summary>
        /// The caller must return the list to ListPool.
        /// </summary>
        private List<int> GetAffectedTilesPooled(Placement placement, Building prefab)
        {
            var affectedTiles = ListPool<int>.Get();
            prefab.topology.GetAffectedTiles(placement.tile, placement.rotation, affectedTiles);
            return affectedTiles;
        }

        #endregion

    }

}
