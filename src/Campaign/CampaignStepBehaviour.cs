namespace Campaign
{
    /// <summary>
    /// What a campaign step does to the game when it starts.
    /// </summary>
    public enum CampaignStepBehaviour
    {
        None,
        RestrictAll,
        SpawnContractAuction,
        SpawnInvestInScience,
        SpawnPushingScientificBoundaries,
        SpawnStateBuyIn,
        SpawnGlobalShortage,
        EnableHeadquartersResourceRestriction,
        DisableHeadquartersResourceRestriction,
        EnableHeadquartersShopsRestriction,
        DisableHeadquartersShopsRestriction
    }
}
