/*
 * Class-only attribute that holds the display label which TutorialObjective.GetDisplayNameForType
 * returns for an objective type.
 */
using System;

namespace BelnoTor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TutorialObjectiveNameAttribute : Attribute
    {
        public TutorialObjectiveNameAttribute(string name)
        {
            this.name = name;
        }

        public string name { get; set; }
    }
}
