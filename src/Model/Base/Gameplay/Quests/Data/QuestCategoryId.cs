/*
 * Quest categories spaced mostly by tens so related kinds share a decade, for example gifts at 30
 * to 32 and deposits at 60 to 62.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum QuestCategoryId {
        None = 0,
        Wizard = 5,
        WizardProgress = 6,
        Construction = 10,
        Gift = 30,
        GiftBoxes = 31,
        GiftDiscount = 32,
        Raid = 40,
        GlobalMission = 50,
        FirstDeposit = 60,
        OneTimeDiscount = 61,
        BankDiscount = 62,
        Mines = 70,
        Features = 80,
        Treasure = 90,
        /// <summary>
        /// Farming's 110 precedes Achievement's 100 in source; only the literals matter.
        /// </summary>
        Farming = 110,
        Achievement = 100,
        PvP = 130,
        Daily = 140,
        Tutorial = 150,
        Military = 160,
        Research = 170,
        DailyEvent = 300,
        RunningDailyEvent = 301,
        HeroWizard = 400,
    }
}
