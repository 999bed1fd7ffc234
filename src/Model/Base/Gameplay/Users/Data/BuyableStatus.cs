namespace Assets.Model.Base.Gameplay.Users.Data {

    /// <summary>
    /// CanBeBought is 0 and every other value is a reason the purchase is refused.
    /// </summary>
    public enum BuyableStatus {
        /// <summary>
        /// It can be bought.
        /// </summary>
        CanBeBought = 0,
        /// <summary>
        /// Almost impossible case. For example - an upgrade dependence object is for logic issues can't be upgraded, e.g. command center 
        /// often has its dependants: defence or military.
        /// </summary>
        CannotBeBought = 1,
        /// <summary>
        /// Another name for CannotBeBought.
        /// </summary>
        ObjectNotBuyable = CannotBeBought,
        /// <summary>
        /// Insufficient user resources for the purchase
        /// </summary>
        NotEnoughResources = 2,
        /// <summary>
        /// There are no required objects to buy/upgrade this object (e.g. Stronghold radar grid for a radar)
        /// </summary>
        RequiredObjectsMissing = 3,
        /// <summary>
        /// For example, an operational unit can't be bought, another example is a non-upgradeable building (game config exceeds 1)
        /// </summary>
        ObjectBuyAtOneTimeLimitReached = 4,
        /// <summary>
        /// The server message: Item&lt;next upgrade&gt;TooManyItemsException
        /// </summary>
        ObjectsLimitReached = 5,
        /// <summary>
        /// message: Item&lt;next upgrade&gt;MaxBuildingsLevelException &lt;entity maximal upgrade level is reached&gt;
        /// </summary>
        MaximumLevelReached = 6,
        /// <summary>
        /// The server message: Item&lt;next upgrade&gt;MaxBuildingsLevelSameTypeException
        /// </summary>
        ExistingObjectsOfSameTypeShouldHaveMaxLevel = 7,

        /// <summary>
        /// msg: Item&lt;next upgrade&gt;ForbiddenLevelState
        /// </summary>
        LowUserLevel = 8,
    }
}
