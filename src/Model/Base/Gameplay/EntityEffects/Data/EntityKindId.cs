/*
 * Lists two entity kinds, troops and sectors, numbered from one.
 */
namespace Assets.Model.Base.Gameplay.EntityEffects.Data
{
    public enum EntityKindId
    {
        Troop = 1, // солдат
        Sector = 2, // Территории
    }
}
