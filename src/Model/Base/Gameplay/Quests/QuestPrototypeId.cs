/*
 * Numeric ids of quest prototypes, grouped in source by blocks rather than sorted: a 1501xx run, a
 * 706xx run, small ids and a few standalone values; one member takes its value from an outside
 * constant. The warning stays disabled to the end of the file, since no restore follows.
 */
#pragma warning disable 1591 // Disable warning "Missing XML comment for publicly visible type or member"

namespace Assets.Model.Base.Gameplay.Quests {
    public enum QuestPrototypeId {
        UnknownQuestType = 0,
        /// <summary>
        /// The 1501xx members skip numbers, for example 150109 to 150113, so each id is fixed by
        /// its literal, not by its position.
        /// </summary>
        BuildVault = 150101,
        BuildTitaniumMine = 150102,
        BuildUraniumMine = 150103,
        ChangeSectorName = 150104,
        BuildVault2 = 150105,
        BuildBank = 150106,
        BuildTitaniumMine2 = 150107,
        BuildUraniumMine2 = 150108,
        BuildWarehouse = 150109,
        OpenHelp = 150113,
        OpenMail = 150116,
        BuildEmbassy = 150120,
        ResearchImplants = 150121,
        BuildBarracks = 150122,
        BuyTrooper = 150123,
        ResearchTechCyberDog = 150128,
        BuyCyberdogs = 150129,
        ResearchTechCyberdogsUpgrade = 150133,
        ResearchTechPerimeter = 150134,
        GetNewDrawingPart = 150136,
        ResearchTechAirbase = 150137,
        ResearchTechTradeGate = 150140,
        BuildTradeGate = 150141,
        ReturnFromBunker = 150143,
        CreateOrAcceptTradingOffer = 150148,
        ReconSector = 150150,
        SendToBunker = 150156,
        JoinAlliance = 70710,
        /// <summary>
        /// Capture k emitters is 70639 + k, so Capture3Emmiters is 70642; the upgrade run continues
        /// at 70645 for level two and the send-resource run at 70649.
        /// </summary>
        Capture1Emmiters = 70640,
        Capture2Emmiters = 70641,
        Capture3Emmiters = 70642,
        Capture4Emmiters = 70643,
        Capture5Emmiters = 70644,
        UpgradeEmmiterToLevel2 = 70645,
        UpgradeEmmiterToLevel3 = 70646,
        UpgradeEmmiterToLevel4 = 70647,
        UpgradeEmmiterToLevel5 = 70648,
        SendResourceToUpgradeEmmiterLevel2 = 70649,
        SendResourceToUpgradeEmmiterLevel3 = 70650,
        SendResourceToUpgradeEmmiterLevel4 = 70651,
        SendResourceToUpgradeEmmiterLevel5 = 70652,

        /// <summary>
        /// These small ids share the int range with the large ones; Enum.GetValues returns them
        /// first, since it sorts by value, not source order.
        /// </summary>
        OpenScientificAdviser = 7,
        UpgradeAllProduction = 22,
        GetReinforcement = 24,
        GetResources = 29,
        BuildWall = 31,
        BuildWallGate = 33,
        OpenUserBeginner = 34,
        AddKnownUser = 43,
        CompleteTroopTrainAirUnit1 = 45,
        CompleteAttackIntelligence = 46,
        OpenUserEnemy = 48,
        CompleteAttackRobbery = 49,
        OpenRatings = 51,
        SendReinforcement = 52,
        ReadRaidMilitaryReport = 55,
        Reinforcement24h = 33650,
        RaidLocation1 = 40001,
        ChoseFirstHeroSkin = 154001,
        CreateFirstHeroItem = 154002,

        /// <summary>
        /// The tutorial's reward quest is done by clicking a resource building.
        /// </summary>
        TutorialGetRewardFromChapter1 = FluentQuestId.ResourceClickers
    }
}
