/*
 * Statistic kinds numbered without gaps from zero to thirty-two: ratings, buildings, mining,
 * research, troop training, then social, treasure and quest counts.
 */
namespace Assets.Model.Base.Gameplay.Quests.Completions {
    /// <summary>
    /// int is already the default underlying type, so stating it changes nothing.
    /// </summary>
    public enum StatsTypeId : int
    {
        /// <summary>
        /// RatingTop10 shares zero with MaxUsers, so ToString on zero may return either name, and a
        /// switch can't have a case for each.
        /// </summary>
        RatingTop10 = 0,
        RatingWin = 1,
        SectorsLiberation = 2,
        ReinforcementsSent = 3,
        FunctionalBuildings = 4,
        FunctionalBuildingsUpgrade = 5,
        DecorBuildings = 6,
        DefensiveBuildings = 7,
        ResourcesMining = 8,
        MoneyMining = 9,
        TitaniteMining = 10,
        UraniumMining = 11,
        TechnologiesLearning = 12,
        TechnologiesUpgrading = 13,
        InfantryTroopsTraining = 14,
        ArmouredTroopsTraining = 15,
        ArtilleryTroopsTraining = 16,
        AerospaceTroopsTraining = 17,
        AttackingTroopsTraining = 18,
        DefensiveTroopsTraining = 19,
        SuccessfulIntelligence = 20,
        InvitedFriends = 21,
        ClanMembers = 22,
        OwnOffersAccepted = 23,
        TitaniumTreasureBoxes = 24,
        UraniumTreasureBoxes = 25,
        MoneyTreasureBoxes = 26,
        CyborgsCreated = 27,
        CaravansSent = 28,
        DailyQuestCompleted = 29,
        AllianceDailyQuestCompleted = 30,
        VipDailyQuestCompleted = 31,
        SuccessfulAttack = 32,
        /// <summary>
        /// The top-of-the-ratings stats that the top achievements filter drops.
        /// </summary>
        MaxUsers = RatingTop10
    }
}
