namespace Assets.Model.Base.Common.Misc
{
    /// <summary>
    /// Unavailable is 0, so an unset value reads as the program being off.
    /// </summary>
    public enum DailyLoyaltyProgramState
    {
        Unavailable,
        Available
    }
}
