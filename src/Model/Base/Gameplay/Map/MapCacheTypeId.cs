/*
 * Names the two kinds of map cache: the main map and the towers map.
 */
namespace Assets.Model.Base.Gameplay.Map
{
    public enum MapCacheTypeId
    {
        Map,
        TowersMap
    }
}
