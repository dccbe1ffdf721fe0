/*
 * A description panel for difficulty options that also shows or hides a warning object, driven by
 * the model's scoreWarning flag.
 */
using UnityEngine;

namespace BelnoTor
{
    public class DifficultyOptionDescription : OptionDescription
    {
        public GameObject warning;

        /// <summary>
        /// A model of another type hides the warning; a null model leaves the warning as it was
        /// after the base call.
        /// </summary>
        public override void ShowDescription(OptionDescriptionModel model)
        {
            base.ShowDescription(model);
            
            if (model == null) return;

            var difficultyModel = model as DifficultyOptionDescriptionModel;
            
            if (warning)
                warning.SetActive(difficultyModel?.scoreWarning ?? false);
        }

        /// <summary>
        /// Hiding the panel hides the warning too; showing it turns the warning on regardless of
        /// the flag.
        /// </summary>
        public override void SetDescriptionVisibility(bool visible)
        {
            base.SetDescriptionVisibility(visible);
            if (warning)
                warning.SetActive(visible);
        }
    }

    public class DifficultyOptionDescriptionModel : OptionDescriptionModel
    {
        public bool scoreWarning;

        public DifficultyOptionDescriptionModel(string headline, string description, bool scoreWarning) : base(
            headline, description)
        {
            this.scoreWarning = scoreWarning;
        }
    }
}
