/*
 * Non-item bonuses numbered contiguously zero to six; durations and percentages exist only in the
 * names, not the values.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum NonItemBonus {
        VipActivation2Days = 0,
        Money3Days25PercentProductionBoost = 1,
        Titanium3Days25PercentProductionBoost = 2,
        Uranium3Days25PercentProductionBoost = 3,
        Protection = 4,
        TroopsAutoHideToBunker = 5,
        ConstructionWorker = 6
    }
}
