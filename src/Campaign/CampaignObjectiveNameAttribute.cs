using System;

namespace Campaign
{
    /// <summary>
    /// The name a campaign objective kind is listed under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CampaignObjectiveNameAttribute : Attribute
    {
        public readonly string name;

        public CampaignObjectiveNameAttribute(string name)
        {
            this.name = name;
        }
    }
}
