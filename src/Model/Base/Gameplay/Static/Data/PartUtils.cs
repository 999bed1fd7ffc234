/*
 * Checks whether a Part value contains every bit set in another; a zero argument always matches.
 */
namespace Assets.Model.Base.Gameplay.Static.Data
{
    public static class PartUtils
    {
        public static bool IsExists(this Part e, Part t)
        {
            return (e & t) == t;
        }
    }
}
