/*
 * Event payload carrying the edit mode that StartMode has just enabled.
 */
namespace BelnoTor
{
    public struct EditModeStartEvent
    {
        public readonly EditMode editMode;

        public EditModeStartEvent(EditMode editMode)
        {
            this.editMode = editMode;
        }
    }
}
