namespace Assets.Model.Base.Gameplay.Locations.World
{
    /// <summary>
    /// Statistics block of a location; the client reads none of its values.
    /// </summary>
    public class LocationStatsData
    {
    }
}
