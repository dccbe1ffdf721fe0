/*
 * Adds no matching logic and relies entirely on the base target checks.
 */
using UnityEngine;

namespace BelnoTor
{
    public class DragPanelTutorialObjectiveTarget : TutorialObjectiveTarget
    {
    }
}
