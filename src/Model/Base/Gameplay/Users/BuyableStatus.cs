namespace Assets.Model.Base.Gameplay.Users
{
    /// <summary>
    /// Whether an object can be bought, with the reason when it cannot.
    /// </summary>
    public enum BuyableStatus
    {
        CanBeBought,
        CannotBeBought,

        NotEnoughResources,
        RequiredObjectsMissing,
        ObjectsOfSameGroupInProgress,
        ObjectsLimitReached,
        MaximumLevelReached,
        ExistingObjectsOfSameTypeShouldHaveMaxLevel,
        LowUserLevel
    }
}
