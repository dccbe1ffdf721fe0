using UnityEngine;

namespace Campaign
{
    /// <summary>
    /// One goal of a campaign step. CheckCompleted looks at the game and the campaign statistics,
    /// sets the completed flag and may describe the progress, e.g. "2/3".
    /// </summary>
    public abstract class CampaignObjective : ScriptableObject
    {
        public string localizationKey;
        [TextArea] public string description;

        protected bool _isCompleted;

        public bool isCompleted => _isCompleted;

        public string progressString { get; protected set; }

        public abstract void CheckCompleted(CampaignStatistics statistics);

        /// <summary>
        /// Starts the objective over, as when its step begins.
        /// </summary>
        public void ResetProgress()
        {
            _isCompleted = false;
            progressString = null;
        }
    }
}
