/*
 * Accepts a click target on a world building owned by the settlement named settlementName, once
 * the base checks pass; objects without a Building, or owned by anything other than a Settlement,
 * never match.
 */
using UI.DataBindings;
using UnityEngine;
using UnityEngine.Serialization;

namespace BelnoTor
{
    public class BuildingTutorialObjectiveTarget : TutorialObjectiveTarget
    {
        /// <summary>
        /// Keeps values that were serialized under the field name cityName.
        /// </summary>
        [FormerlySerializedAs("cityName")]
        public string settlementName;

        public override bool IsObjectiveTarget(ClickGameObjectTutorialObjective objective)
        {
            if (!base.IsObjectiveTarget(objective))
                return false;

            Building building = GetComponent<Building>();
            if (!building)
                return false;
            
            if (!(building.buildingOwner is Settlement settlement) || settlement.settlementName != settlementName)
                return false;

            return true;
        }
    }
}
