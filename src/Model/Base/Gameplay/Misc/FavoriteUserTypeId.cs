/*
 * Favorite user types from 1 to 8, with None at 0 and Removed at -1 below every real type.
 */
namespace Assets.Model.Base.Gameplay.Misc
{
    /// <summary>
    /// Тип "избранного" юзера
    /// </summary>
    public enum FavoriteUserTypeId
    {
        Removed    = -1,
        None       = 0,
        Robbery    = 1,
        Occupation = 2,
        Intelligence = 3,
        Clan        = 4,
        Help        = 5,
        Revenge     = 6,
        Cooperation = 7,
        Info        = 8
    }
}
