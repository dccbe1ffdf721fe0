/*
 * Completes once the statistics show the chosen camera manipulation done through an enabled input
 * source, keyboard or mouse. Either source is enough, and with both flags off it never completes.
 * Completion latches.
 */
using BelnoTor;

namespace Campaign.Objectives
{
    [CampaignObjectiveName("Move camera with keyboard")]
    public class CampaignObjectiveCameraManipulation : CampaignObjective
    {
        public CameraManipulationType manipulationType;
        public bool withKeyboard;
        public bool withMouse;
        
        public override void CheckCompleted(CampaignStatistics statistics)
        {
            if (_isCompleted)
                return;

            if (withKeyboard && statistics.cameraManipulationsDoneWithKeyboard.Contains(manipulationType))
                _isCompleted = true;
            if (withMouse && statistics.cameraManipulationsDoneWithMouse.Contains(manipulationType))
                _isCompleted = true;
        }
    }
}
