using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
    /// <summary>
    /// Demolishes a batch as one transaction: one summed money transfer for the whole selection,
    /// then OnDemolish on each item.
    /// </summary>
    public static class Demolish
    {
        /// <summary>
        /// The list must be non-empty when the summed amount is non-zero, since the sound position
        /// divides by its count.
        /// </summary>
        public static void All(List<IDemolishable> demolishables, IActor demolisher)
        {
            float money = 0;

            foreach (IDemolishable demolishable in demolishables)
            {
                var building = demolishable as Building;

                // Buildings that are still in the build mode undo stack aren't really put down,
                // so they give back the full amount that was paid for them.
                if (building && ManagerBehaviour<BuildModeUndo>.instance.IsInStack(building))
                {
                    ManagerBehaviour<BuildModeUndo>.instance.RemoveFromStack(building);
                    money += (float)building.paidToBuildAmount;
                }
                else
                {
                    // refundAmount may be negative, so a batch can net out to a charge instead of
                    // a refund.
                    money += (float)demolishable.refundAmount;
                }
            }

            // Refund fairly - if we get 20€ as the State, that should be burned, not given to the player
            // If the money amount here is 0, we should skip this step - no money involved in our demolishing!
            if (!Mathf.Approximately(money, 0))
            {
                // The transfer is shown at the mean position of the batch, e.g. buildings at x=0
                // and x=10 report at x=5.
                Vector3 averageTransform = Vector3.zero;
                foreach (IDemolishable demolishable in demolishables)
                {
                    averageTransform += demolishable.transform.position;
                }

                averageTransform /= demolishables.Count;

                // A positive total moves money from the State to the demolisher; a negative total
                // charges the demolisher its absolute value.
                if (money > 0)
                {
                    ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(State.instance.money, demolisher.money, money, ManagerBehaviour<MoneyManager>.instance.buildingRefundCategory, averageTransform);
                }
                else
                {
                    ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(demolisher.money, State.instance.money, -1f * money, ManagerBehaviour<MoneyManager>.instance.buildingConstructionCategory, averageTransform);
                }
            }

            // Sounds play only for the local player, so other actors demolishing stay silent.
            if (demolisher == Player.localPlayer)
            {
                PlayDemolishSounds(demolishables);
            }

            // Money is settled before any OnDemolish call, so refunds are read while every object
            // still exists.
            foreach (IDemolishable demolishable in demolishables)
            {
                var unity = demolishable as UnityEngine.Object;
                // Normally it would be fine to just check for null here, but we are
                // getting weird Unity object-is-deleted crashes from unknown sources
                if (ReferenceEquals(unity, null) || unity)
                    demolishable.OnDemolish(demolisher);
            }
        }

        private static void PlayDemolishSounds(List<IDemolishable> demolishables)
        {
            // Distinct plays each sound once per batch, however many items share it.
            foreach (string uniqueSound in demolishables.Select(d => d.demolishSound).Distinct())
            {
                SoundManager.instance.PlayOneShot(uniqueSound, SoundManager.SoundClipSets.BuildMode);
            }
        }
    }
}
