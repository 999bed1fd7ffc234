/*
 * Gold money sources split by sign: negative values named for purchases, upgrades and boosts,
 * positive ones for quests, bank purchases, bonuses and refunds.
 */
namespace Assets.Model.Base.Gameplay.Stats {
    public enum GoldMoneySourceType {
        /// <summary>
        /// Negatives run without gaps from -1 to -32, and no member is zero.
        /// </summary>
        TroopsPurchaseOrUpgrade = -1,
        BuildingPurchaseOrUpgrade = -2,
        TechnologyPurchaseOrUpgrade = -3,
        DefensiveOrDecorPurchase = -4,
        Boost = -5,
        BoostInstantBuilding = -6,
        BoostInstantTechnology = -7,
        BoostInstantTroopsOrder = -8,
        BoostInstantTroopsQueue = -9,
        BoostResourcesTitanite = -10,
        BoostResourcesUranium = -11,
        BoostResourcesMoney = -12,
        BoostResourcesConsumptionTitanite = -13,
        BoostResourcesConsumptionUranium = -14,
        BoostResourcesConsumptionMoney = -15,
        TroopsResurrection = -16,

        PurchaseInBlackMarket = -17,
        AllianceCreation = -18,
        ArtifactStorageSlotPurchase = -19,
        ArtifactActiveSlotPurchase = -20,
        SectorExtension = -21,

        InstantTroopsReturn = -22,
        ConstructionWorkers = -23,
        AllianceExtension = -24,
        DrawingPurchase = -25,
        AllianceRename = -26,
        TowerUpgrade = -27,
        FlagPurchase = -28,

        SkillTreeDiscard = -29,
        ResourceConversion = -30,
        BlackMarketItem = -31,
        DailyQuestBoost = -32,
        
        /// <summary>
        /// Enum.GetValues sorts by unsigned magnitude, so it yields 1 to 12 first, then -32 up to
        /// -1.
        /// </summary>
        Quest = 1,
        BankPurchase = 2,
        WeeklyBonus = 3,
        TopRating = 4,
        FriendsInvitation = 5,
        CollectionFromMine = 6,
        Npp = 7,
        TrialPay = 8,
        Compensation = 9,
        Refund = 10,
        PersonalAchievement = 11,
        LevelUp = 12
    }
}
