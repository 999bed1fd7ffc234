namespace Assets.Model.Base.Gameplay.Units.States
{
    /// <summary>
    /// A unit that has arrived and waits for the server to settle it. The state carries no data.
    /// </summary>
    public class UnitStatePendingArrival
    {
        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }
    }
}
