/*
 * Defines one campaign step as a Unity asset, holding its text, its localization key and its
 * objectives. InvokeCustomBehaviour applies the step's selected behaviour. Some cases only switch
 * restriction flags on the CampaignController manager. Others lift the matching restriction and
 * then spawn a contract, dynamic event or static event, throwing if the spawn fails. Restrictions
 * are lifted before the spawn is tried, so they stay lifted even when an exception follows.
 */
using BelnoTor;
using UnityEngine;

namespace Campaign
{
    public class CampaignStep : ScriptableObject
    {
        /// <summary>
        /// Selects which case InvokeCustomBehaviour runs; a value that reaches the default case
        /// does nothing.
        /// </summary>
        public CampaignStepBehaviour customBehaviour;
        
        public string localizationKey;
        [TextArea] public string description;
        
        public CampaignObjective[] objectives;

        public void InvokeCustomBehaviour()
        {
            switch (customBehaviour)
            {
                // Turns on all four restrictions; the spawn cases below lift only the ones they
                // need.
                case CampaignStepBehaviour.RestrictAll:
                {
                    
                    ManagerBehaviour<CampaignController>.instance.auctionsRestricted = true;
                    ManagerBehaviour<CampaignController>.instance.contractsRestricted = true;
                    ManagerBehaviour<CampaignController>.instance.dynamicEventsRestricted = true;
                    ManagerBehaviour<CampaignController>.instance.staticEventsRestricted = true;
                    break;
                }
                // Lifts the contract and auction restrictions, then offers a new contract in the
                // first settlement in the player's HQ region that accepts one; the return leaves
                // the method on success. This case requires the local player to have an HQ, and it
                // throws if no settlement in that region accepts.
                case CampaignStepBehaviour.SpawnContractAuction:
                {
                    ManagerBehaviour<CampaignController>.instance.contractsRestricted = false;
                    ManagerBehaviour<CampaignController>.instance.auctionsRestricted = false;
                    
                    foreach (SettlementBase settlement in ManagerBehaviour<SettlementManager>.instance.settlements)
                    {
                        if (settlement.region == Player.localPlayer.hq.region && settlement.contracts.OfferNewContract(OfferContractOptions.IgnoreMinPlayerCountWithUnlock))
                        {
                            return;
                        }
                    }
                    
                    throw new System.Exception("Can't spawn auction for player hq region!");
                }
                case CampaignStepBehaviour.SpawnInvestInScience:
                {
                    ManagerBehaviour<CampaignController>.instance.dynamicEventsRestricted = false;
                    
                    // The event is looked up by its name string and triggered for the local
                    // player's world events; a false result means it did not trigger, and the step
                    // throws.
                    if (!ManagerBehaviour<WorldEventManager>.instance.TriggerDynamicEvent("Invest in the Sciences", Player.localPlayer.worldEvents))
                        throw new System.Exception("Could not trigger 'Invest in the Sciences' dynamic event.");
                    
                    break;
                }
                case CampaignStepBehaviour.SpawnPushingScientificBoundaries:
                {
                    ManagerBehaviour<CampaignController>.instance.dynamicEventsRestricted = false;
                    
                    if (!ManagerBehaviour<WorldEventManager>.instance.TriggerDynamicEvent("Pushing Scientific Boundaries", Player.localPlayer.worldEvents))
                        throw new System.Exception("Could not trigger 'Pushing Scientific Boundaries' dynamic event.");
                    
                    break;
                }
                case CampaignStepBehaviour.SpawnStateBuyIn:
                {
                    ManagerBehaviour<CampaignController>.instance.staticEventsRestricted = false;
                    
                    if (!ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent("State Buy In", Player.localPlayer.worldEvents))
                        throw new System.Exception("Could not trigger 'State Buy In' static event.");
                    
                    break;
                }
                case CampaignStepBehaviour.SpawnGlobalShortage:
                {
                    // Lifts the dynamic restriction although a static event is triggered.
                    // staticEventsRestricted is lifted too so the static event can spawn.
                    ManagerBehaviour<CampaignController>.instance.dynamicEventsRestricted = false;
                    ManagerBehaviour<CampaignController>.instance.staticEventsRestricted = false;
                    if (!ManagerBehaviour<WorldEventManager>.instance.TriggerStaticEvent("Global Shortage", Player.localPlayer.worldEvents))
                        throw new System.Exception("Could not trigger 'Global Shortage' static event.");

                    break;
                }
                // These four cases only set the HQ placement rules and spawn nothing; each Enable
                // and Disable pair sets the same flag to true or false.
                case CampaignStepBehaviour.EnableHeadquartersResourceRestriction:
                {
                    ManagerBehaviour<CampaignController>.instance.headquartersMustBePlacedInRegionWithResource = true;
                    break;
                }
                case CampaignStepBehaviour.DisableHeadquartersResourceRestriction:
                {
                    ManagerBehaviour<CampaignController>.instance.headquartersMustBePlacedInRegionWithResource = false;
                    break;
                }
                case CampaignStepBehaviour.EnableHeadquartersShopsRestriction:
                {
                    ManagerBehaviour<CampaignController>.instance.headquartersMustBePlacedInRegionWithThreeShops = true;
                    break;
                }
                case CampaignStepBehaviour.DisableHeadquartersShopsRestriction:
                {
                    ManagerBehaviour<CampaignController>.instance.headquartersMustBePlacedInRegionWithThreeShops = false;
                    break;
                }
                default:
                    break;
            }
        }

        /// <summary>
        /// ContextMenu adds this to the asset's context menu in the Unity inspector. It overwrites
        /// localizationKey with a key derived from description, so it has to be run again after the
        /// description is edited.
        /// </summary>
        [ContextMenu("Initialize Localization Key")]
        public void InitializeLocalizationKey()
        {
            localizationKey = CampaignLocalizationUtility.GetLocalizationKey(description);
        }
    }
}
