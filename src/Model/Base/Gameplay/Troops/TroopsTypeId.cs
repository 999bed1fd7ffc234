/*
 * Numeric ids of every unit type. Each value is fixed explicitly, so the numbers, not declaration
 * order, identify a unit. Related units sit in blocks with regular offsets, but the blocks are not
 * contiguous: ids climb to 99, then resume in a 9000 range that holds later incubator, turret,
 * red, upgradeable, hero and missile units. No member is 0, so default(TroopsTypeId) matches no
 * named unit.
 */
namespace Assets.Model.Base.Gameplay.Troops {
    /// <summary>
    /// Defines all possible troops types (including premium types).
    /// </summary>
    public enum TroopsTypeId {
        /// <summary>
        /// Base units form four families of four tiers: Infantry 1–4, Armored 5–8, Artillery 9–12
        /// and Air 13–16.
        /// </summary>
        InfantryUnit1 = 1,
        InfantryUnit2 = 2,
        InfantryUnit3 = 3,
        InfantryUnit4 = 4,

        ArmoredUnit1 = 5,
        ArmoredUnit2 = 6,
        ArmoredUnit3 = 7,
        ArmoredUnit4 = 8,

        ArtilleryUnit1 = 9,
        ArtilleryUnit2 = 10,
        ArtilleryUnit3 = 11,
        ArtilleryUnit4 = 12,

        AirUnit1 = 13,
        AirUnit2 = 14,
        AirUnit3 = 15,
        AirUnit4 = 16,

        /// <summary>
        /// Each Gold id is its base id plus 16, e.g. InfantryUnit1 1 → InfantryUnit1Gold 17 and
        /// AirUnit4 16 → AirUnit4Gold 32.
        /// </summary>
        InfantryUnit1Gold = 17,
        InfantryUnit2Gold = 18,
        InfantryUnit3Gold = 19,
        InfantryUnit4Gold = 20,

        ArmoredUnit1Gold = 21,
        ArmoredUnit2Gold = 22,
        ArmoredUnit3Gold = 23,
        ArmoredUnit4Gold = 24,

        ArtilleryUnit1Gold = 25,
        ArtilleryUnit2Gold = 26,
        ArtilleryUnit3Gold = 27,
        ArtilleryUnit4Gold = 28,

        AirUnit1Gold = 29,
        AirUnit2Gold = 30,
        AirUnit3Gold = 31,
        AirUnit4Gold = 32,

        CyborgUnit1 = 33,
        RobotUnit1 = 34,
        RobotUnit2 = 35,
        RobotUnit3 = 36,

        /// <summary>
        /// Defensive and special-forces infantry list four base tiers and then their four Gold
        /// tiers, so here Gold is base plus 4, e.g. DefensiveInfantryUnit1 37 → 41.
        /// </summary>
        DefensiveInfantryUnit1 = 37,
        DefensiveInfantryUnit2 = 38,
        DefensiveInfantryUnit3 = 39,
        DefensiveInfantryUnit4 = 40,
        DefensiveInfantryUnit1Gold = 41,
        DefensiveInfantryUnit2Gold = 42,
        DefensiveInfantryUnit3Gold = 43,
        DefensiveInfantryUnit4Gold = 44,

        SpecialForcesInfantryUnit1 = 45,
        SpecialForcesInfantryUnit2 = 46,
        SpecialForcesInfantryUnit3 = 47,
        SpecialForcesInfantryUnit4 = 48,
        SpecialForcesInfantryUnit1Gold = 49,
        SpecialForcesInfantryUnit2Gold = 50,
        SpecialForcesInfantryUnit3Gold = 51,
        SpecialForcesInfantryUnit4Gold = 52,
        TowerGuard1 = 53,
        TowerGuard2 = 54,
        TowerGuard3 = 55,
        TowerGuard4 = 56,
        TowerGuard5 = 57,
        TowerGuard6 = 58,

        /// <summary>
        /// Incubator ids interleave base, Gold and Mutant variants instead of grouping them, and
        /// IncubatorUnit2Mutant sits apart at 99.
        /// </summary>
        IncubatorUnit1 = 59,
        IncubatorUnit1Gold = 60,
        IncubatorUnit1Mutant = 61,
        IncubatorUnit2 = 62,
        IncubatorUnit2Gold = 63,

        /// <summary>
        /// Mutants of the four base families are base id plus 63, e.g. InfantryUnit1 1 → 64,
        /// ArmoredUnit1 5 → 68 and AirUnit4 16 → 79.
        /// </summary>
        InfantryUnit1Mutant = 64,
        InfantryUnit2Mutant = 65,
        InfantryUnit3Mutant = 66,
        InfantryUnit4Mutant = 67,

        ArmoredUnit1Mutant = 68,
        ArmoredUnit2Mutant = 69,
        ArmoredUnit3Mutant = 70,
        ArmoredUnit4Mutant = 71,

        ArtilleryUnit1Mutant = 72,
        ArtilleryUnit2Mutant = 73,
        ArtilleryUnit3Mutant = 74,
        ArtilleryUnit4Mutant = 75,

        AirUnit1Mutant = 76,
        AirUnit2Mutant = 77,
        AirUnit3Mutant = 78,
        AirUnit4Mutant = 79,

        /// <summary>
        /// Defensive mutants use a different offset, base plus 43 (37 → 80), and the special-forces
        /// mutants below use base plus 39 (45 → 84).
        /// </summary>
        DefensiveInfantryUnit1Mutant = 80,
        DefensiveInfantryUnit2Mutant = 81,
        DefensiveInfantryUnit3Mutant = 82,
        DefensiveInfantryUnit4Mutant = 83,

        SpecialForcesInfantryUnit1Mutant = 84,
        SpecialForcesInfantryUnit2Mutant = 85,
        SpecialForcesInfantryUnit3Mutant = 86,
        SpecialForcesInfantryUnit4Mutant = 87,

        RobotUnit21 = 88,
        RobotUnit22 = 89,
        RobotUnit23 = 90,

        StrategyUnit1 = 91,
        StrategyUnit2 = 92,
        StrategyUnit3 = 93,
        StrategyUnit4 = 94,
        StrategyUnit5 = 95,
        StrategyUnit6 = 96,
        StrategyUnit7 = 97,
        StrategyUnit8 = 98,
        /// <summary>
        /// StrategyUnit9 is 9005, not 99, so a range test of 91–98 for strategy units does not
        /// include it.
        /// </summary>
        StrategyUnit9 = 9005,

        IncubatorUnit2Mutant = 99,

        /// <summary>
        /// The 9000 block starts with IncubatorUnit3 at 9000, and StrategyUnit9 fills 9005 between
        /// IncubatorUnit4Gold and RobotExtractorRig.
        /// </summary>
        IncubatorUnit3 = 9000,
        IncubatorUnit3Gold = 9001,
        IncubatorUnit3Mutant = 9002,
        IncubatorUnit4 = 9003,
        IncubatorUnit4Gold = 9004,

        RobotExtractorRig = 9006,

        /// <summary>
        /// Gun and missile turrets run tiers 1–4 in separate runs (9007–9010 and 9011–9014); the
        /// tier 5 pair is at 9016–9017 and the tier 6 pair at 9037–9038.
        /// </summary>
        RobotUnitGunTurrets1 = 9007,
        RobotUnitGunTurrets2 = 9008,
        RobotUnitGunTurrets3 = 9009,
        RobotUnitGunTurrets4 = 9010,
        RobotUnitMissileTurrets1 = 9011,
        RobotUnitMissileTurrets2 = 9012,
        RobotUnitMissileTurrets3 = 9013,
        RobotUnitMissileTurrets4 = 9014,

        RepairingRobot = 9015,

        RobotUnitGunTurrets5 = 9016,
        RobotUnitMissileTurrets5 = 9017,

        RedUnit1 = 9018,
        RedUnit2 = 9019,
        RedUnit3 = 9020,
        RedUnit4 = 9021,
        RedUnit5 = 9022,
        RedUnit6 = 9023,

        EarlyIncubatorUnit1 = 9024,
        EarlyIncubatorUnit2 = 9025,
        EarlyIncubatorUnit3 = 9026,
        EarlyIncubatorUnit4 = 9027,
        EarlyIncubatorUnit1Gold = 9028,
        EarlyIncubatorUnit2Gold = 9029,
        EarlyIncubatorUnit3Gold = 9030,
        EarlyIncubatorUnit4Gold = 9031,

        SpecialForcesInfantryUnit5 = 9032,

        SectorMissile = 9033,
        SectorMissileStrong = 9034,

        RobotUnitGunTurrets6 = 9037,
        RobotUnitMissileTurrets6 = 9038,

        UpgradeableUnit11 = 9200,
        UpgradeableUnit12 = 9201,
        UpgradeableUnit13 = 9202,
        UpgradeableUnit14 = 9203,

        HeroUnit1 = 9300,

        /// <summary>
        /// Each missile is followed by its Shadow at id plus 1: Missile1 9400 → 9401 and Missile2
        /// 9402 → 9403.
        /// </summary>
        Missile1 = 9400,
        Missile1Shadow = 9401,
        Missile2 = 9402,
        Missile2Shadow = 9403
    }
}
