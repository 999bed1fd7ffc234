namespace Assets.Model.Base.Gameplay.Units.States
{
    /// <summary>
    /// A unit whose cancel request was refused. The state carries no data.
    /// </summary>
    public class UnitStateCancelationFailed
    {
        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }
    }
}
