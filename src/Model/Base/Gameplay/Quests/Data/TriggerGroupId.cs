/*
 * Trigger group ids numbered one to seventeen, with Unknown at zero.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum TriggerGroupId {
        Unknown = 0,
        /// <summary>
        /// Undefined aliases Unknown, so both names parse to zero and ToString on zero may return
        /// either one.
        /// </summary>
        Undefined = Unknown,
        Revenge = 1,
        BattleFailure = 2,
        GoldRunningLow = 3,
        NegativeFoodProduction = 4,
        ConstructionWorker = 5,
        JoinedAClan = 6,
        Research = 7,
        NoPurchasesBankVisit = 8,
        VipLevelUp = 9,
        Resurrection = 10,
        UpgradeBuildingsToLvl21 = 11,
        ExtractorRig = 12,
        BoostResearch = 13,
        DistributingSkillTree = 14,
        LongSessions = 15,
        UpgradeRssBuildingsToLvl36 = 16,
        StarterPack = 17,
    }
}
