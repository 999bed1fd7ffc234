namespace Assets.Model.Base.Gameplay.Troops {
    /// <summary>
    /// Defines all possible troops filter categories.
    /// </summary>
    public enum TroopsFilterCategories {
        /// <summary>
        /// Values run 0 to 15 without gaps; the explicit numbers keep them fixed when members are
        /// reordered.
        /// </summary>
        AllFriendly = 0,
        ThisUserAll = 1,
        AllyUnitsAll = 2,
        AllyUnit = 3,
        ThisUserInBunker = 4,
        ThisUserInOtherSector = 5,
        Moving = 6,
        AllUnitsInEmitter = 7,
        AllyUnitInEmitter = 8,
        EnemyInThisSector = 9,
        /// <summary>
        /// Our review of all troops on one location
        /// </summary>
        TroopsReviewAllUnits = 10,
        /// <summary>
        /// Our review of troops for selected player on one location
        /// </summary>
        TroopsReviewUserUnits = 11,
        /// <summary>
        /// Our review of troops on one location for producing
        /// </summary>
        TroopsReviewCreation = 12,
        ThisUserMissiles = 13,
        HeroSquadLosses = 14,
        HeroSquadReview = 15,
        RaidTroops = 16,

        /// <summary>
        /// No filter chosen.
        /// </summary>
        None = -1
    }
}
