namespace Assets.Model.Base.Gameplay.Units.States
{
    /// <summary>
    /// A unit whose movement is being cancelled. The state carries no data.
    /// </summary>
    public class UnitStateCanceling
    {
        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }
    }
}
