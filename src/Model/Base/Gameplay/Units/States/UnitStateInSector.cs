namespace Assets.Model.Base.Gameplay.Units.States
{
    /// <summary>
    /// A unit staying in the target sector. The state carries no data.
    /// </summary>
    public class UnitStateInSector
    {
        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }
    }
}
