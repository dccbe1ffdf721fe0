/*
 * Places region centers on a sampled grid. It collects candidate tiles that lie inside a
 * RegionGroup and scores each one by the buildable ground around it. It then greedily takes the
 * highest-scoring candidate again and again, adding each pick to its group's regions. After the
 * first pick, candidates also earn points for sitting about half the world size from the nearest
 * chosen center, which spreads later picks apart. DoEvaluate fills each candidate's score and
 * GetDistanceToClosestRegion supplies the distance term. The result fails only when no region at
 * all was placed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    public class RegionGenerator
    {
        #region Public interface

        public RegionGenerator(int minRegionCount, int preferredRegionCount, RegionGeneratorTileEvaluationParameters tileEvaluationParameters, GeneralLocalizations generalLocalizations)
        {
            this.minRegionCount = minRegionCount;
            this.preferredRegionCount = preferredRegionCount;
            this.tileEvaluationParameters = tileEvaluationParameters;
            this.generalLocalizations = generalLocalizations;
        }

        public int minRegionCount { get; }
        public int preferredRegionCount { get; }
        public RegionGeneratorTileEvaluationParameters tileEvaluationParameters { get; }
        private GeneralLocalizations generalLocalizations { get; }

        public WGResult GenerateRegions(IEnumerable<RegionGroup> regionGroups)
        {
            // One entry per candidate center; the later steps score it, prune it and then consume
            // it from the end.
            List<RegionEvaluation> evaluations = new List<RegionEvaluation>();

            // 1. Collect all potential tiles for the center of the region

            Int2 tile = Int2.zero;
            // Starts at one step in, not at zero, so no candidate sits on the world edge.
            for (tile.y = tileEvaluationParameters.samplingStep; tile.y < World.Size; tile.y += tileEvaluationParameters.samplingStep)
            {
                // With a samplingStep of 16 and a World.Size of 512, each axis visits 16, 32, ...
                // 496, giving at most 31 x 31 = 961 candidates.
                for (tile.x = tileEvaluationParameters.samplingStep; tile.x < World.Size; tile.x += tileEvaluationParameters.samplingStep)
                {
                    int tileIndex = Tile.GetIndex(tile);

                    // Check if the tile is inside one of the region groups
                    RegionGroup regionGroup = null;
                    foreach (RegionGroup group in regionGroups)
                    {
                        // The first group in enumeration order whose tile set holds the index
                        // claims the candidate, and a chosen center is later added to that group.
                        if (group.tiles.Contains(tileIndex))
                        {
                            regionGroup = group;
                            break;
                        }
                    }
                    if (regionGroup == null)
                    {
                        continue; // outside of all groups, keep panning
                    }

                    // The tile is valid if it's inside a region group
                    evaluations.Add(new RegionEvaluation(tile, regionGroup));
                }
            }

            // 2. Evaluate all tiles to see which are suitable

            int batchSize = 8;

            int start = 0;

            while (start < evaluations.Count)
            {
                // Clamps the last batch: with 20 candidates and batchSize 8, start runs 0, 8, 16
                // and the last count is 4.
                int count = Mathf.Min(evaluations.Count - start, batchSize);

                Parallel.For(count, i =>
                {
                    // Each call writes only to the score of its own evaluation.
                    int index = start + i;
                    RegionEvaluation evaluation = evaluations[index];
                    DoEvaluate(evaluation);
                });

                start += count;
            }

            // 3. Remove all invalid evaluations

            for (int i = evaluations.Count - 1; i >= 0; i--)
            {
                // DoEvaluate sets NegativeInfinity when blocked ground lies too close to the
                // center, and those entries are dropped here. Walking backwards keeps RemoveAt
                // from shifting entries not yet visited.
                if (evaluations[i].score < 0)
                {
                    evaluations.RemoveAt(i);
                }
            }

            // Counts picks; once it is above zero it also switches on the distance term in the
            // sort.
            int generatedRegionCount = 0;

            // 4. Select the best regions

            while (evaluations.Count > 0)
            {
                // The distance term is a triangle that peaks at half the world size. With size 512
                // and a max score of 100, a candidate 256 tiles from the nearest center gains 100,
                // one 128 away gains 50, and one 512 or more away gains 0.
                float preferredDistance = ManagerBehaviour<World>.instance.size * 0.5f;
                float distanceMaxScore = tileEvaluationParameters.distanceBetweenRegionCentersMaxScore;

                // Re-sorted on every pick because the distance term depends on the centers chosen
                // so far; ascending order leaves the best candidate last, so it can be removed
                // without shifting the list.
                evaluations.Sort((x, y) =>
                {
                    float scoreX = x.score;
                    float scoreY = y.score;

                    // Before any region exists the closest-region distance would be infinite, so
                    // the first pick uses the tile score alone.
                    if (generatedRegionCount > 0)
                    {
                        // Calculate distance factor
                        float distanceToRegionsX = GetDistanceToClosestRegion(x.center, regionGroups);
                        float distanceScoreX = Mathf.Max(0, preferredDistance - Mathf.Abs(distanceToRegionsX - preferredDistance)) / preferredDistance;

                        float distanceToRegionsY = GetDistanceToClosestRegion(y.center, regionGroups);
                        float distanceScoreY = Mathf.Max(0, preferredDistance - Mathf.Abs(distanceToRegionsY - preferredDistance)) / preferredDistance;

                        // Add it to evaluation
                        distanceScoreX *= distanceMaxScore;
                        distanceScoreY *= distanceMaxScore;

                        scoreX += distanceScoreX;
                        scoreY += distanceScoreY;
                    }

                    // Sort based on the full score
                    return scoreX.CompareTo(scoreY);
                });

                // Take the best (last)
                int lastIndex = evaluations.Count - 1;
                RegionEvaluation best = evaluations[lastIndex];
                // The pick leaves the pool; candidates near it stay, but their distance term now
                // falls toward zero.
                evaluations.RemoveAt(lastIndex);

                // Add to the selected regions
                best.regionGroup.regions.Add(new WGRegionData(best.center));

                generatedRegionCount += 1;

                // If the pool empties first, the loop ends with fewer regions than preferred.
                if (generatedRegionCount >= preferredRegionCount)
                {
                    // We've generated the preferred region count, we're done!
                    break;
                }
            }

            // 5. Exit if something went wrong

            if (generatedRegionCount <= 0)
            {
                // No candidate survived scoring, so generation fails with the localized message.
                return WGResult.Fail(generalLocalizations.worldGen.noRegionsFound);
            }

            if (generatedRegionCount < minRegionCount)
            {
                // Falling short of minRegionCount is only logged; the method still reports
                // success.
                Debug.LogError(string.Format("Could not generated enough regions! Generated region count: {0}.", generatedRegionCount));
            }

            return WGResult.Success();
        }

        #endregion

        #region Private implementation

        private void DoEvaluate(RegionEvaluation evaluation)
        {
            // Reset first, so the early return below leaves a score of 0.
            evaluation.score = 0;

            WorldBlock block = ManagerBehaviour<World>.instance.block;
            int tileIndex = Tile.GetIndex(evaluation.center);

            if (block.IsBlocked(tileIndex, BlockReason.CantBuild))
            {
                return;
            }

            int evaluatioRadius = tileEvaluationParameters.evaluationRadius;
            int clearAreaAroundCenterMinRadius = tileEvaluationParameters.clearAreaAroundCenterMinRadius;
            float clearAreaAroundCenterTileWeight = tileEvaluationParameters.clearAreaAroundCenterTileWeight;

            // Scans the (2R+1) x (2R+1) square around the center; tiles off the world are skipped
            // and add nothing.
            for (int row = -evaluatioRadius; row <= evaluatioRadius; row++)
            {
                for (int col = -evaluatioRadius; col <= evaluatioRadius; col++)
                {
                    int x = evaluation.center.x + col;
                    int y = evaluation.center.y + row;

                    if (Tile.IsValid(x, y))
                    {
                        int xAbs = Mathf.Abs(col);
                        int yAbs = Mathf.Abs(row);

                        int idx = Tile.GetIndex(x, y);

                        if (!block.IsBlocked(idx, BlockReason.CantBuild))
                        {
                            // Distance is Chebyshev, so the weight falls off in square rings. With
                            // radius 16 and weight 0.01, the center adds 0.16, a tile on ring 10
                            // adds 0.06 and the outer ring adds 0.
                            int maxAbsDist = Mathf.Max(xAbs, yAbs);
                            evaluation.score += (evaluatioRadius - maxAbsDist) * clearAreaAroundCenterTileWeight;
                        }
                        else
                        {
                            // A blocked tile fewer than clearAreaAroundCenterMinRadius steps away
                            // on both axes rejects the center outright, even after earlier tiles
                            // added score; with the default of 5 this is the 9 x 9 square around
                            // the center. Blocked tiles farther out only withhold their share.
                            if (xAbs < clearAreaAroundCenterMinRadius && yAbs < clearAreaAroundCenterMinRadius)
                            {
                                evaluation.score = float.NegativeInfinity;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private float GetDistanceToClosestRegion(Int2 tile, IEnumerable<RegionGroup> regionGroups)
        {
            // Compares squared distances and takes one square root at the end, since the ordering
            // is the same; with no regions anywhere the result stays infinite.
            float minEuclideanSqDistance = float.PositiveInfinity;

            foreach (RegionGroup group in regionGroups)
            {
                foreach (WGRegionData region in group.regions)
                {
                    float euclideanSqDist = DistanceMetrics.EuclideanSquared(tile, region.center);
                    if (euclideanSqDist < minEuclideanSqDistance)
                    {
                        minEuclideanSqDistance = euclideanSqDist;
                    }
                }
            }

            return Mathf.Sqrt(minEuclideanSqDistance);
        }

        #endregion

        #region Internal utilities

        /// <summary>
        /// Candidate record: center and group are set once, while score is written by DoEvaluate
        /// and read when pruning and sorting.
        /// </summary>
        internal class RegionEvaluation
        {
            public RegionEvaluation(Int2 center, RegionGroup regionGroup, float score = 0f)
            {
                this.center = center;
                this.regionGroup = regionGroup;
                this.score = score;
            }

            public Int2 center;
            public RegionGroup regionGroup;
            public float score;
        }

        #endregion
    }
}
