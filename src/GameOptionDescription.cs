/*
 * Adds a performance warning and a scale warning to the option description panel. ShowDescription
 * stores the model and sets the performance warning from it. Update shows the scale warning only
 * while the scroll bar is visible. Changing visibility also switches the performance warning to
 * the same state.
 */
using UnityEngine;

namespace BelnoTor
{
    public class GameOptionDescription : OptionDescription
    {
        public GameObject performanceWarning;

        public GameObject scaleWarning;

        public GameObject scrollBar;

        private GameOptionDescriptionModel _model;

        public override void ShowDescription(OptionDescriptionModel model)
        {
            base.ShowDescription(model);
            
            if (model == null)
            {
                return;
            }

            // The cast needs a GameOptionDescriptionModel; any other model type throws
            // InvalidCastException here.
            _model = (GameOptionDescriptionModel) model;
            performanceWarning.SetActive(_model.performanceWarning);
        }

        void Update()
        {
            // Runs every frame, because the scroll bar can appear or disappear after the
            // description is shown. Nothing happens until a model has been shown.
            if (scaleWarning != null && _model != null)
            {
                scaleWarning.SetActive(scrollBar.activeSelf && _model.scaleWarning);
            }
        }

        public override void SetDescriptionVisibility(bool visible)
        {
            base.SetDescriptionVisibility(visible);
            performanceWarning.SetActive(visible);
        }
    }

    public class GameOptionDescriptionModel : OptionDescriptionModel
    {
        public bool performanceWarning;

        public bool scaleWarning;

        /// <summary>
        /// scaleWarning is optional and defaults to false.
        /// </summary>
        public GameOptionDescriptionModel(string headline, string description, bool performanceWarning, bool scaleWarning = false) : base(headline, description)
        {
            this.performanceWarning = performanceWarning;
            this.scaleWarning       = scaleWarning;
        }
    }
}
