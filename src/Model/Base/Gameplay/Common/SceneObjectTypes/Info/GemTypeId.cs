/*
 * Gem types numbered 3001 to 3008, alternating attack and defence for infantry, armoured,
 * artillery and aerospace, so odd values are attack.
 */
namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    /// <summary>
    /// Описывает типы камней
    /// </summary>
    public enum GemTypeId
    {
        GemTypeInfantryAttack = 3001,
        GemTypeInfantryDefence = 3002,
        GemTypeArmouredAttack = 3003,
        GemTypeArmouredDefence = 3004,
        GemTypeArtilleryAttack = 3005,
        GemTypeArtilleryDefence = 3006,
        GemTypeAerospaceAttack = 3007,
        GemTypeAerospaceDefence = 3008,
    }
}
