/*
 * War statistic types are numbered from 1, so 0 matches no member.
 */
namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    /// Перечисление типов статистики войны
    /// </summary>
    public enum WarStatisticsType
    {
        EnemyRaid = 1,
        EnemyOccupation = 2,
        RaidedResources = 3,

        UnitsDestroyed = 4,
        OffenceDestroyed = 5,
        DeffenceDestroyed = 6,
        ReconUnitsDestroyed = 7,

        /// <summary>
        /// Five per-level counters, 9 to 13, follow EmittersDestroyed at 8, so level n has the
        /// value 8 + n.
        /// </summary>
        EmittersDestroyed = 8,
        EmittersDestroyedLevel1 = 9,
        EmittersDestroyedLevel2 = 10,
        EmittersDestroyedLevel3 = 11,
        EmittersDestroyedLevel4 = 12,
        EmittersDestroyedLevel5 = 13,

        /// <summary>
        /// Value 14 is skipped; the mine collection counters start at 15.
        /// </summary>
        MinesResourcesCollected = 15,
        MinesBiochipsCollected = 16,
        MinesGoldMoneyCollected = 17,
    }
}
