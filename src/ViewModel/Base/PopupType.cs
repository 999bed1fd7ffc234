namespace Assets.ViewModel.Base {
    /// <summary>
    /// Defines all possible popups.
    /// </summary>
    public enum PopupType {
        /// <summary>
        /// None is -1, so AlertPopup gets 0 and every later popup counts up from there in
        /// declaration order.
        /// </summary>
        None = -1,

        ///<summary>
        /// It's a small window with HEADER, BODY and CLOSE button. They are used all over the place for various info
        ///</summary>
        AlertPopup,

        /// <summary>
        /// This error pops up sometimes on server issues
        /// </summary>
        ErrorPopup,

        PurchaseConfirmationPopup,

        CapacityAlertPopup,
        BuyWorkerPopup,
        BoostPopup,

        ///<summary>
        /// This is the time reduction window (or repair): shows the cost as well on the right. 
        ///</summary>
        ItemPopup,

        /// <summary>
        /// More metals/credits buy offers.
        /// </summary>
        BankItemsPackPopup,


        /// <summary>
        /// Inserting a popup shifts every member after it by one.
        /// </summary>
        DropDownPopup,
        SelectAvatarPopup,

        /// <summary>
        /// When you click on the sector you can do various things (attack, join, invade).
        /// </summary>
        GlobalMapSectorMenuPopup,
        GlobalMapEmitterMenuPopup,
        GlobalMapRaidLocationMenuPopup,

        /// <summary>
        /// Pops up if you click on the user house.
        /// </summary>
        GlobalMapLocationMenuPopup,

        /// <summary>
        /// When you click on the troop section on the right (not $amount).
        /// </summary>
        GlobalMapUnitMenuPopup,

        GlobalMapExtUnitMenuPopup,

        GMBonusPopup,
        OccupationPopup,
        LevelUpPopup,
        ArtifactBuySlotPopup,
        ArtifactNavigationPopup,
        MailNotePopup,
        AllianceAchievementInfoPopup,
        AllianceChangeRankPopup,
        ChatUserInteractionPopup,
        DrawingsPopup,
        ShortBuildingInfoPopup,
        DetailedStatsPopup,
        LoyaltyPopup,
        WizardPopup,
        CalculatorPopup,
        ClanGlobalEventPopup,
        ClanBoardSendResourcesPopup,
        ClanBoardAskDraftPopup,
        ClanBoardAskReinforcementPopup,
        ClanBoardAskOthersPopup,
        ClanTroopsRequestPopup,
        DateTimeSelectorPopup,
        DayHourSelectorPopup,
        HourMinuteSelectorPopup,
        CoordinatesListPopup,
        GlobalMapWonderMenuPopup,
        ResourceProductionBonusPopup,
        EmbassyBonusPopup,
        BunkerBonusPopup,
        ExtractorRigBonusPopup,
        WarehouseBonusPopup,
        RadarBonusPopup,
        OneColumnBonusPopup,
        BuildingBankBonusPopup,
        OneColumnBonusStaticTablePopup,
        ChatNonUserInteractionPopup,

        /// <summary>
        /// This popup can be shown several times in different cases: first time Repair and second time Speedup.
        /// </summary>
        TriggerPackPopup,

        /// <summary>
        /// PopUp uses to display items packs (e.g. DropResources, Boosts, UnitToMutant) offered to user by TRIGGERS.
        /// </summary>
        BankItemsPackAggressivePopup,

        /// <summary>
        /// New popups go at the end so the values of existing popups do not change.
        /// </summary>
        UserInteractionWarningsPopup,
        TwoColumnBonusPopup,
        TriggerPackBankItemDetailsPopup,
        SupportDialogPopup,

        HeroBuyOrUseEnergyOrExperiencePopup,
        HeroCharacteristicsPopup,

        HeroGetMaterialsPopup,
        HeroUpgradeSkillPopup,
        HeroRestoreSkillsPopup,
        HeroItemRepairPopup,

        MergeMaterialsPopup,
        SellMaterialPopup,

        SelectMaterialsForCraftPopup,
        ReceiveCraftedHeroItemPopup,

        HeroResurrectionLossesPopup,
        HeroLevelUpPopup,
        HeroChangeSkinPopup,
        HeroResurrectPopup,
        HeroInfoOfOtherSectorPopup,

        MonsterInteractionPopup,
        SendHeroStatsPopup,

        UserResourcesInfoPopup,

        HeroItemDisassemblePopup,
        HeroItemDisassembleResultPopup,
        CrossPromoPopup,
        UnitQueueDetailsPopup,
        GlobalDataProtectionPopup,
        BankItemPackDetailsPopup,
        BonusesPopup,
        InfoPopup
    }
}
