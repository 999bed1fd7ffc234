/*
 * Map unit labels with implicit values: own kinds 0–4, Other counterparts 5–8, missile strikes
 * 9–12 and MonsterSlayer 13. Intelligence and MonsterSlayer have no Other variant.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map {
    /// <summary>
    /// Defines all possible labled global map units.
    /// </summary>
    public enum GlobalMapUnitType {
        Robbery,
        Intelligence,
        Reinforcement,
        Caravan,
        Return,

        RobberyOther,
        ReinforcementOther,
        CaravanOther,
        ReturnOther,

        MissileStrike,
        MissileStrikeOther,
        MissileStrikeSmall,
        MissileStrikeSmallOther,
        MonsterSlayer
    }
}
