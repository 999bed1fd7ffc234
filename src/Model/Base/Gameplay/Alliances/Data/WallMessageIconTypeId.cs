/*
 * Icon types run from 0 to 8 without gaps; Offence at 0 is also this enum's default value.
 */
namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    /// Описывает тип иконки доссылаемых сообщений 
    /// </summary>
    public enum WallMessageIconTypeId
    {
        Offence = 0,
        Deffence = 1,
        Recon = 2,
        Emitter = 3,
        Resources = 4,
        Drawings = 5,
        Info = 6,
        TroopsReview = 7,
        Occupation = 8,
    }
}
