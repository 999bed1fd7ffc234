/*
 * Trigger event identifiers with explicit values: 1 through 15 run in sequence, then a separate
 * block starts at 1000. Six of them reappear in ClientTriggerEventType under the same names and
 * values, so casting between the two enums keeps the meaning for those six.
 */
namespace Assets.Model.Base.Gameplay.Triggers.Data {
    public enum TriggerEventType {
        Revenge = 1,
        BattleFailure = 2,
        GoldRunningLow = 3,
        NegativeMoneyProduction = 4,
        OutOfWorkers = 5,
        JoinedAlliance = 6,
        OneDrawingLeftToResearch = 7,
        NoPurchasesBankVisit = 8,
        VipLevelUp = 9,
        Resurrection = 10,
        BuildingUpgradeToAdditionalLevel = 11,
        ExtractorRig = 12,
        BoostResearch = 13,
        DistributingSkillTree = 14,
        LongSessions = 15,
        BattleReportOpened = 1000,
        BuildingFinished = 1001,
        SkillTreeOpened = 1002,
        TechTreeOpened = 1004,
    }
}
