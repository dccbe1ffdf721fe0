using BelnoTor;
using UnityEngine;

namespace Campaign
{
    /// <summary>
    /// Runs the campaign and keeps what its steps hold back from the game for now. The steps of
    /// the world's campaign run in order: a step starts with its custom behaviour, and once all
    /// its objectives are completed the next one starts.
    /// </summary>
    [SavegameManagerObject]
    public class CampaignController : ManagerBehaviour<CampaignController>, IWorldReadyListener
    {
        /// <summary>
        /// Shops a settlement needs before the headquarters may go into its region.
        /// </summary>
        public const int HEADQUARTERS_NEEDED_SHOPS = 3;

        /// <summary>
        /// While set, no auction is queued or started.
        /// </summary>
        [SavegameSerialized]
        public bool auctionsRestricted;

        [SavegameSerialized]
        public bool contractsRestricted;

        /// <summary>
        /// While set, dynamic events only start once a step lifts this.
        /// </summary>
        [SavegameSerialized]
        public bool dynamicEventsRestricted;

        /// <summary>
        /// While set, static events only start when forced.
        /// </summary>
        [SavegameSerialized]
        public bool staticEventsRestricted;

        [SavegameSerialized]
        public bool headquartersMustBePlacedInRegionWithResource;

        [SavegameSerialized]
        public bool headquartersMustBePlacedInRegionWithThreeShops;

        /// <summary>
        /// Seconds of unscaled time between two checks of the objectives.
        /// </summary>
        public float updateInterval = 1f;

        /// <summary>
        /// -1 before the first step; the step count once the campaign is finished.
        /// </summary>
        [SavegameSerialized]
        private int _currentStepIndex = -1;

        [SavegameSerialized]
        private CampaignStatistics _statistics = new CampaignStatistics();

        public CampaignStatistics statistics => _statistics;

        private CampaignConfig _campaign;
        private float _nextCheckTime;

        public CampaignStep currentStep => _campaign != null && _currentStepIndex >= 0 && _currentStepIndex < _campaign.steps.Length ? _campaign.steps[_currentStepIndex] : null;

        /// <summary>
        /// Without a campaign in the world's parameters nothing runs. A new game starts the first
        /// step; a loaded one carries on with its saved step.
        /// </summary>
        public void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            _campaign = ManagerBehaviour<GameParametersManager>.instance.world?.campaign;
            if (_campaign == null)
            {
                return;
            }
            _statistics.Initialize();
            if (_currentStepIndex < 0)
            {
                StartStep(0);
            }
            else if (currentStep != null)
            {
                foreach (CampaignObjective objective in currentStep.objectives)
                {
                    objective.ResetProgress();
                }
            }
        }

        private void Update()
        {
            CampaignStep step = currentStep;
            if (step == null || Time.unscaledTime < _nextCheckTime)
            {
                return;
            }
            _nextCheckTime = Time.unscaledTime + updateInterval;
            bool allCompleted = true;
            foreach (CampaignObjective objective in step.objectives)
            {
                objective.CheckCompleted(_statistics);
                allCompleted &= objective.isCompleted;
            }
            if (allCompleted)
            {
                StartStep(_currentStepIndex + 1);
            }
        }

        private void StartStep(int index)
        {
            _currentStepIndex = index;
            CampaignStep step = currentStep;
            if (step == null)
            {
                Debug.Log($"Campaign '{_campaign.name}' finished.");
                return;
            }
            foreach (CampaignObjective objective in step.objectives)
            {
                objective.ResetProgress();
            }
            Debug.Log($"Campaign step {index + 1}/{_campaign.steps.Length}: {step.description}");
            step.InvokeCustomBehaviour();
        }

        /// <summary>
        /// With the rule on, the region must offer every resource the campaign lists, or any
        /// resource when it lists none.
        /// </summary>
        public bool RegionHasNeededResourcesForHeadquarters(Region region)
        {
            if (!headquartersMustBePlacedInRegionWithResource)
            {
                return true;
            }
            CampaignConfig campaign = ManagerBehaviour<GameParametersManager>.instance.world?.campaign;
            if (campaign == null || campaign.headquartersResources.Count == 0)
            {
                return region.IsAnyResourceAvailable();
            }
            return campaign.headquartersResources.TrueForAll(region.IsResourceAvailable);
        }

        /// <summary>
        /// With the rule on, the region's settlement must have at least three shops.
        /// </summary>
        public bool RegionHasNeededShopsForHeadquarters(Region region)
        {
            if (!headquartersMustBePlacedInRegionWithThreeShops)
            {
                return true;
            }
            return region.settlement != null && region.settlement.buildings.shops.Count >= HEADQUARTERS_NEEDED_SHOPS;
        }
    }
}
