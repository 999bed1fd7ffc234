/*
 * Client-side trigger events; each of the six names keeps the value it has in TriggerEventType.
 */
namespace Assets.Model.Base.Gameplay.Triggers {
    public enum ClientTriggerEventType {
        OutOfWorkers = 5,
        NoPurchasesBankVisit = 8,
        BoostResearch = 13,
        BattleReportOpened = 1000,
        SkillTreeOpened = 1002,
        TechTreeOpened = 1004,
    }
}
