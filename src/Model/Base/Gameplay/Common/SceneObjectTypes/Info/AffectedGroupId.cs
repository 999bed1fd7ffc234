/*
 * Ids are grouped by tens: units from 0, armoured from 20, air from 30, artillery from 40,
 * Infantry to AirForce at 50, then technology 60, resources 70 and sector 80.
 */
namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    /// <summary>
    /// Описывает тип затронутой группы
    /// </summary>
    public enum AffectedGroupId
    {
        // Группа не определена
        Unknown = -1,

        Trooper = 0,
        /// <summary>
        /// Members without a value count up from the one before, so Cyberdog is 1 and SpecialUnit2
        /// is 9.
        /// </summary>
        Cyberdog,
        Gladiator,
        Valkyrie,

        DefensiveUnit1,
        DefensiveUnit2,
        DefensiveUnit3,
        DefensiveUnit4,
        SpecialUnit1,
        SpecialUnit2,

        Armored1 = 20,
        SiegeTank,
        LightTank,
        Armored3,
        SpecialUnit3,

        Air1 = 30,
        Air2,
        Air3,
        SpecialUnit4,
        IncubatorUnit3,
        IncubatorUnit2,
        IncubatorUnit1,

        Artillery1 = 40,
        Artillery2,
        Artillery4,
        IncubatorUnit4,

        Infantry = 50,
        Armored = 51,
        ArmoredDeffence = 52,
        Artillery = 53,
        AirForce = 54,

        Technology = 60,
        ResourceMining = 70,
        ResourceConsumption = 71,

        Sector = 80,
    }
}
