/*
 * Identifiers of every form, as returned by IFormState.Type. No member sets a value, so each takes
 * its position counted from 0. Adding, removing or reordering a member changes every later number,
 * including None.
 */
namespace Assets.ViewModel.Base {
    /// <summary>
    /// Defines all possible forms.
    /// </summary>
    public enum FormType {
        /// <summary>
        /// Militaries, units.
        /// </summary>
        UnitShopForm,

        /// <summary>
        /// Military training.
        /// </summary>
        UnitBuyingForm,

        /// <summary>
        /// Forms take implicit values from 0 in declaration order, so UnitInfoForm is 2.
        /// </summary>
        UnitInfoForm,

        /// <summary>
        /// Building purchasing.
        /// </summary>
        BuildingShopForm,

        /// <summary>
        /// Building information and upgrades.
        /// </summary>
        BuildingInfoForm,

        /// <summary>
        /// The bank form on the left
        /// </summary>
        BankFormTDR,
        DailyQuestsForm,

        /// <summary>
        /// The bottom sidemenu form to retrieve the resources.
        /// </summary>
        DepositoryForm,

        /// <summary>
        /// The sidemenu bottom form to research.
        /// </summary>
        TechnologyFormTdr,
        /// <summary>
        /// SendTroopsForm is 9, following the nine forms above it.
        /// </summary>
        SendTroopsForm,
        MovingTroopsForm,
        TestForm,
        TechnologyInfoForm,
        SenateForm,
        AdvisersForm,
        BattleResultReportForm,
        RatingsForm,
        QuestForm,
        QuestDetailsForm,

        RadarForm,
        PromoQuestsForm,
        TradeGatewayForm,

        /// <summary>
        /// From TradingOffersForm at 22, the values run unbroken through
        /// GlobalMissionRatingDetailesForm at 68.
        /// </summary>
        TradingOffersForm,
        MakeResourcesOfferForm,
        MakeDrawingsOfferForm,
        BlackMarketForm,
        CommandCenterForm,
        BunkerForm,
        ArtifactsForm,
        MailForm,
        NewsDetailsForm,
        MailDialogForm,
        GlobalMissionForm,
        GlobalMissionDetailesForm,
        EmbassyForm,
        ClanForm,
        ClanInvitationsForm,
        ClanPreferencesForm,
        CyberlabForm,
        ClanDescriptionForm,
        ClanMembersForm,
        ClanEmittersForm,
        ChatForm,
        EmitterInfoForm,
        SendAntigenForm,
        SettingsForm,
        NotificationsSettingsForm,
        BioreactorForm,
        BioreactorImmediateForm,
        TreasureForm,
        SendResourcesForm,
        SendDrawingsForm,
        SupportDialogForm,
        SupportsTicketForm,
        SupportCreateTicketForm,
        SupportForm,
        FaqForm,
        FaqArticleForm,
        HelpForm,
        HelpItemForm,
        ClanBoardGlobalEventDetailsForm,
        TroopsReviewForm,
        WonderInfoForm,
        WonderBonusSelectForm,
        WonderAllianceSelectForm,
        WonderAllianceLogoSelectForm,
        WonderBonusViewForm,
        UpgradableUnitUpgradeForm,
        GlobalMissionRatingDetailesForm,

        /// <summary>
        /// The hero forms hold 69–72, then the forge forms 73–77 and the report forms 78–80.
        /// </summary>
        HeroForm,
        HeroSkillsForm,
        HeroCustomizationForm,
        HeroChangeEquipmentForm,

        ForgeForm,
        RecipesForm,
        RecipeCraftingForm,
        MaterialsForm,
        ClothesForm,

        MonsterBattleReportForm,
        BattleResultDestroyedHeroesForm,
        ReportSettingsForm,

        /// <summary>
        /// None is last at 81, one past every form, so adding a form before it renumbers None.
        /// </summary>
        None
    }
}
